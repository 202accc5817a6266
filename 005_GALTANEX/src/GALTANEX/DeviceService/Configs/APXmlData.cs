/*
 * Reads and writes an XML settings file in two layouts under an APXmlData root: one is a flat list
 * of dbparam elements, and the other is a dblist element holding dbparams rows of dbparam
 * elements. GetDBParams pairs with the list overload of SaveApXmlData, and GetDBList pairs with
 * the DBList overload. Both sides use the same static name constants, so a file round-trips only
 * while those names stay unchanged. The readers check the path, load the file and project elements
 * into DBList, DBParamCollection and DBParam objects. The writers build a new document and
 * overwrite the file.
 */
using GALTANEX.DeviceService.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GALTANEX.DeviceService.Configs
{
    [Serializable]
    public class APXmlData
    {
        #region Field

        /// <summary>
        /// Readers and writers share these names. Renaming one breaks reading existing files,
        /// because a required attribute then resolves to null and its .Value throws.
        /// </summary>
        public static readonly string Root = "APXmlData";
        public static readonly string ElementDBParam = "dbparam";
        public static readonly string AttributeId = "id";
        public static readonly string AttributeNameCN = "name_cn";
        public static readonly string AttributeNameEN = "name_en";
        public static readonly string AttributeValue = "value";

        public static readonly string ElementDBList = "dblist";
        public static readonly string AttributeBlockId = "dbblockid";
        public static readonly string ElementDBParams = "dbparams";
        public static readonly string AttributeRow = "row";

        #endregion

        #region Tool Method

        /// <summary>
        /// Returns the dbparam children of every APXmlData element in document order, or an empty
        /// list if there are none. A null or empty path throws ArgumentNullException, a missing
        /// file throws JALREVANConfigException, and malformed XML fails inside XDocument.Load.
        /// </summary>
        public static IList<DBParam> GetDBParams(string apXmlPath)
        {
            if (string.IsNullOrEmpty(apXmlPath))
            {
                throw new ArgumentNullException("apXmlPath");
            }
            if (!File.Exists(apXmlPath))
            {
                throw new JALREVANConfigException(string.Format("Ap xml path:{0} is not exists.", apXmlPath));
            }
            XDocument doc = XDocument.Load(apXmlPath);
            var dbParamCollection = from c in doc.Descendants(Root).Elements(ElementDBParam)
                                    select new DBParam()
                                {
                                    // The id, name_cn and name_en attributes are required: a
                                    // missing one throws NullReferenceException, and an id such as
                                    // "abc" throws FormatException. Only value may be absent, and
                                    // it then becomes an empty string.
                                    Id = int.Parse(c.Attribute(AttributeId).Value),
                                    NameCN = c.Attribute(AttributeNameCN).Value,
                                    NameEN = c.Attribute(AttributeNameEN).Value,
                                    Value = c.Attribute(AttributeValue) == null ? string.Empty : c.Attribute(AttributeValue).Value
                                };
            // The query is deferred, so ToList is the point where every attribute is parsed and
            // where parse errors are thrown.
            return dbParamCollection.ToList();
        }

        /// <summary>
        /// Reads only the nested layout. It returns the first dblist found, or null when there is
        /// none, so callers must check for null.
        /// </summary>
        public static DBList GetDBList(string apXmlPath)
        {
            if (string.IsNullOrEmpty(apXmlPath))
            {
                throw new ArgumentNullException("apXmlPath");
            }
            if (!File.Exists(apXmlPath))
            {
                throw new JALREVANConfigException(string.Format("Ap xml path:{0} is not exists.", apXmlPath));
            }
            XDocument doc = XDocument.Load(apXmlPath);
            var dbParamCollection = from c in doc.Descendants(Root).Elements(ElementDBList)
                                    select new DBList()
                                    {
                                        Id = int.Parse(c.Attribute(AttributeId).Value),
                                        DBBlockId = int.Parse(c.Attribute(AttributeBlockId).Value),
                                        NameCN = c.Attribute(AttributeNameCN).Value,
                                        NameEN = c.Attribute(AttributeNameEN).Value,
                                        DBParamCollection = (from d in c.Elements(ElementDBParams) select new DBParamCollection()
                                        {
                                            Row = int.Parse(d.Attribute(AttributeRow).Value),
                                            DBParams = (from p in d.Elements(ElementDBParam)
                                                        select new DBParam()
                                                        {
                                                            Id = int.Parse(p.Attribute(AttributeId).Value),
                                                            NameCN = p.Attribute(AttributeNameCN).Value,
                                                            NameEN = p.Attribute(AttributeNameEN).Value,
                                                            Value = p.Attribute(AttributeValue) == null ? string.Empty : p.Attribute(AttributeValue).Value
                                                        }).ToList()
                                        }).ToList()
                                    };
            // FirstOrDefault stops after the first match, so later dblist elements are never
            // parsed and never throw.
            return dbParamCollection.FirstOrDefault();
        }

        /// <summary>
        /// Writes the flat layout that GetDBParams reads and replaces any existing file. An empty
        /// list produces a root element with no children.
        /// </summary>
        public static void SaveApXmlData(IList<DBParam> dbParams, string apXmlPath)
        {
            if (dbParams == null)
            {
                throw new ArgumentNullException("dbParams");
            }
            if (string.IsNullOrEmpty(apXmlPath))
            {
                throw new ArgumentNullException("apXmlPath");
            }
            XDocument doc = new XDocument();
            var collection = new XElement(Root);
            foreach (var param in dbParams)
            {
                var element = new XElement(ElementDBParam);
                // A null or empty Value is written as an empty value attribute. A saved null
                // therefore reads back as "" rather than null.
                string valueStr = string.Empty;
                if (!string.IsNullOrEmpty(param.Value))
                {
                    valueStr = param.Value;
                }
                // The int is written as its decimal text, for example 5 becomes "5", which
                // int.Parse reads back.
                element.SetAttributeValue(AttributeId, param.Id);
                // SetAttributeValue removes the attribute when given null, so null names are
                // written as empty strings and GetDBParams can read this file back.
                element.SetAttributeValue(AttributeNameCN, param.NameCN ?? string.Empty);
                element.SetAttributeValue(AttributeNameEN, param.NameEN ?? string.Empty);
                element.SetAttributeValue(AttributeValue, valueStr);
                collection.Add(element);
            }
            doc.Add(collection);
            doc.Save(apXmlPath);
        }

        /// <summary>
        /// Writes one dblist under the root in the layout GetDBList reads, replacing any existing
        /// file. DBParamCollection and each DBParams must be non-null, because the loops enumerate
        /// them directly.
        /// </summary>
        public static void SaveApXmlData(DBList dbList, string apXmlPath)
        {
            if (dbList == null)
            {
                throw new ArgumentNullException("dbList");
            }
            if (string.IsNullOrEmpty(apXmlPath))
            {
                throw new ArgumentNullException("apXmlPath");
            }
            XDocument doc = new XDocument();
            var root = new XElement(Root);
            var collection = new XElement(ElementDBList);
            collection.SetAttributeValue(AttributeId, dbList.Id);
            collection.SetAttributeValue(AttributeBlockId, dbList.DBBlockId);
            collection.SetAttributeValue(AttributeNameCN, dbList.NameCN);
            collection.SetAttributeValue(AttributeNameEN, dbList.NameEN);
            foreach (var dbParamCollection in dbList.DBParamCollection)
            {
                var dbParamCollectionElement = new XElement(ElementDBParams);
                dbParamCollectionElement.SetAttributeValue(AttributeRow, dbParamCollection.Row);
                foreach (var param in dbParamCollection.DBParams)
                {
                    var element = new XElement(ElementDBParam);
                    element.SetAttributeValue(AttributeId, param.Id);
                    element.SetAttributeValue(AttributeNameCN, param.NameCN ?? string.Empty);
                    element.SetAttributeValue(AttributeNameEN, param.NameEN ?? string.Empty);
                    // Only null is mapped here; an empty string is written unchanged, so the
                    // result matches the flat writer.
                    element.SetAttributeValue(AttributeValue, param.Value == null ? string.Empty : param.Value);
                    dbParamCollectionElement.Add(element);
                }
                collection.Add(dbParamCollectionElement);
            }

            // The root holds exactly one dblist, which is the one GetDBList returns on reading.
            root.Add(collection);
            doc.Add(root);
            doc.Save(apXmlPath);
        }

        #endregion
    }

    /// <summary>
    /// Holds one dblist element: its id, block id, names and its dbparams rows in document order.
    /// </summary>
    [Serializable]
    public class DBList
    {
        public int Id { get; set; }
        public int DBBlockId { get; set; }
        public string NameCN { get; set; }
        public string NameEN { get; set; }
        public List<DBParamCollection> DBParamCollection { get; set; }
    }

    /// <summary>
    /// Holds one dbparams element: the row attribute and the dbparam entries it contains.
    /// </summary>
    [Serializable]
    public class DBParamCollection
    {
        public int Row { get; set; }
        public List<DBParam> DBParams { get; set; }
    }

    /// <summary>
    /// Holds one dbparam element. Value is empty, not null, when the attribute was absent.
    /// </summary>
    [Serializable]
    public class DBParam
    {
        public int Id { get; set; }
        public string NameCN { get; set; }
        public string NameEN { get; set; }
        public string Value { get; set; }
    }
}
