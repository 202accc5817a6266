/*
 * Two separate pieces live here. One is an XML-serializable model tree: DeviceModelConfig holds
 * series, and each DeviceSerie holds its DeviceModel entries and a list of configuration version
 * strings. The other is MixedTemplateReadMe, which reads a template description file into
 * MixedTemplateDescription objects. Constructors create empty lists, so new objects start with
 * non-null collections. GetTemplateDescriptions checks the path first, then loads the XML with
 * DTDs ignored, then maps each template element to one description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace GALTANEX.DeviceService.Configs
{
    /// <summary>
    /// DeviceModelConfig.xml配置文件的装载类
    /// </summary>
    [Serializable]
    public class DeviceModelConfig
    {
        /// <summary>
        /// The property has no Xml attributes, so XmlSerializer names the element "DeviceSeries"
        /// and names each item element after its type, DeviceSerie.
        /// </summary>
        private List<DeviceSerie> _deviceSeries;
        public List<DeviceSerie> DeviceSeries {
            get { 
                return _deviceSeries;
            }
            set {
                _deviceSeries = value;
            } 
        }

        public DeviceModelConfig() {
            // Gives a newly built config an empty list instead of null.
            DeviceSeries = new List<DeviceSerie>();
        }
    }

    /// <summary>
    /// 系列机型
    /// </summary>
    [Serializable]
    public class DeviceSerie
    {
        private string _name;
        /// <summary>
        /// An XmlAttribute with no name uses the property name, so this maps to attribute "Name".
        /// The same holds for the other bare XmlAttribute properties here.
        /// </summary>
        [XmlAttribute]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        private string _modelName;
        [XmlAttribute]
        public string ModelName
        {
            get
            {
                return _modelName;
            }
            set
            {
                _modelName = value;
            }
        }

        private List<DeviceModel> _deviceModels;
        public List<DeviceModel> DeviceModels
        {
            get
            {
                return _deviceModels;
            }
            set
            {
                _deviceModels = value;
            }
        }

        private List<string> _configurationVersions;
        /// <summary>
        /// Each version string becomes a ConfigurationVersion element inside a
        /// ConfigurationVersions element.
        /// </summary>
        [XmlArrayItem("ConfigurationVersion")]
        public List<string> ConfigurationVersions
        {
            get
            {
                return _configurationVersions;
            }
            set
            {
                _configurationVersions = value;
            }
        }

        public DeviceSerie() {
            // Both lists start empty, so a new series can be walked without null checks.
            DeviceModels = new List<DeviceModel>();
            ConfigurationVersions = new List<string>();
        }

    }

    /// <summary>
    /// 设备型号
    /// </summary>
    [Serializable]
    public class DeviceModel
    {
        private string _modelNumber;
        [XmlAttribute]
        public string ModelNumber
        {
            get
            {
                return _modelNumber;
            }
            set
            {
                _modelNumber = value;
            }
        }

        private string _modelName;
        [XmlAttribute]
        public string ModelName
        {
            get
            {
                return _modelName;
            }
            set
            {
                _modelName = value;
            }
        }

        private string _configurationVersion;
        /// <summary>
        /// The version is stored on the model by itself. Nothing here checks it against its series'
        /// ConfigurationVersions list.
        /// </summary>
        [XmlAttribute]
        public string ConfigurationVersion
        {
            get
            {
                return _configurationVersion;
            }
            set
            {
                _configurationVersion = value;
            }
        }
    }


    /// <summary>
    /// 混合模板说明类
    /// </summary>
    public class MixedTemplateReadMe
    {
        /// <summary>
        /// 加载混合模板描述
        /// </summary>
        /// <param name="readMePath"></param>
        /// <returns></returns>
        public static IList<MixedTemplateDescription> GetTemplateDescriptions(string readMePath)
        {
            // A null or empty path raises ArgumentNullException. A path with no file behind it
            // raises JALREVANConfigException, with the path in the message.
            if (string.IsNullOrEmpty(readMePath))
            {
                throw new ArgumentNullException("readMePath");
            }

            if (!System.IO.File.Exists(readMePath))
            {
                throw new Exceptions.JALREVANConfigException(string.Format("Read me path:{0} is not exists.", readMePath));
            }

            XDocument xd;
            // With DTD processing set to Ignore and no XmlResolver, DOCTYPE declarations are
            // skipped and no external entities or schemas are fetched while loading.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(readMePath, settings))
            {
                xd = XDocument.Load(reader);
            }
            // Descendants finds templates elements at any depth. Every direct template child
            // becomes one entry, in document order, and a file with none gives an empty list.
            IEnumerable<XElement> items = xd.Descendants("templates").Elements("template");
            // Each template must have name, sortNum, type and sn children. A missing child makes
            // Element return null and .Value throw, and a non-integer sortNum or type makes
            // int.Parse throw. Either failure aborts the whole list.
            List<MixedTemplateDescription> list = items.Select(c => new MixedTemplateDescription()
            {
                Name = c.Element("name").Value,
                SortNumber = int.Parse(c.Element("sortNum").Value),
                Type = int.Parse(c.Element("type").Value),
                SN = c.Element("sn").Value
            }).ToList();
            return list;
        }
    }

    /// <summary>
    /// 混合模板
    /// </summary>
    public class MixedTemplateDescription 
    {
        /// <summary>
        /// 配置名称
        /// </summary>
        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
       /// <summary>
        /// 排序号 
       /// </summary>
        private int _sortNumber;
        /// <summary>
        /// Taken from sortNum. The returned list keeps file order, and nothing here sorts by this
        /// number.
        /// </summary>
        public int SortNumber
        {
            get { return _sortNumber; }
            set { _sortNumber = value; }
        }
 
       /// <summary>
        /// 模板类型：控制och初始配置
       /// </summary>
        private int _type;
        public int Type 
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// 配置识别号
        /// </summary>
        private string _sn;
        /// <summary>
        /// Taken from the sn child element as raw text.
        /// </summary>
        public string SN 
        {
            get { return _sn; }
            set { _sn = value; }
        }
    }
}
