/*
 * Maps an XML document with root element TemplateBase onto thirteen properties for XmlSerializer,
 * each backed by its own field, with no checks in the accessors. All properties serialize under
 * their own names except ConfigurationVersion, which uses RcdbVersion as PSHeader does. It shares
 * Guid, Type, ModelNumber and the version with PSHeader but names its timestamp CreatedTime rather
 * than CreateTime. Because of that, the XML of the two headers does not match element for element.
 */
using System;
using System.Xml.Serialization;

namespace GALTANEX.DeviceService.Configs
{
    [Serializable]
    [XmlRoot("TemplateBase")]
    public class TPHeader
    {
        private string _operatePermission;
        private string _operateType;
        private Guid _guid;
        private string _description;
        private string _product;
        private string _type;
        private string _subType;
        private string _modelNumber;
        private string _name;
        private string _configurationVersion;
        private string _frequence;
        private DateTime _createdTime;
        private string _productId;

        public string OperatePermission
        {
            get
            {
                return _operatePermission;
            }
            set
            {
                _operatePermission = value;
            }
        }

        public string OperateType
        {
            get
            {
                return _operateType;
            }
            set
            {
                _operateType = value;
            }
        }

        /// <summary>
        /// The Guid is written and read in its string form; element text that is not a valid Guid
        /// makes deserialization throw.
        /// </summary>
        public Guid Guid
        {
            get
            {
                return _guid;
            }
            set
            {
                _guid = value;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        public string Product
        {
            get
            {
                return _product;
            }
            set
            {
                _product = value;
            }
        }

        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public string SubType
        {
            get
            {
                return _subType;
            }
            set
            {
                _subType = value;
            }
        }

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

        /// <summary>
        /// The element must be spelled RcdbVersion exactly; TCFReadMe reads the same value from a
        /// lowercase rcdbversion element.
        /// </summary>
        [XmlElement("RcdbVersion")]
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

        /// <summary>
        /// Kept as a string, so any text is accepted and this class enforces no unit or numeric
        /// range.
        /// </summary>
        public string Frequence
        {
            get
            {
                return _frequence;
            }
            set
            {
                _frequence = value;
            }
        }

        /// <summary>
        /// When the element is absent, the property keeps default(DateTime), which is
        /// DateTime.MinValue; a present value is parsed as xs:dateTime text.
        /// </summary>
        public DateTime CreatedTime
        {
            get
            {
                return _createdTime;
            }
            set
            {
                _createdTime = value;
            }
        }

        /// <summary>
        /// Stored as a separate string; nothing in this class ties it to Product.
        /// </summary>
        public string ProductId
        {
            get
            {
                return _productId;
            }
            set
            {
                _productId = value;
            }
        }
    }
}
