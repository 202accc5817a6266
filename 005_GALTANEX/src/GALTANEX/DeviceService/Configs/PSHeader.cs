/*
 * Maps the header of an XML document whose root element is ParamStore onto seven properties for
 * System.Xml.Serialization, each backed by its own field. Each property is written and read as a
 * child element named after itself, except ConfigurationVersion, which uses the RcdbVersion
 * element. The accessors only store and return the field, so nothing is checked or converted
 * beyond what XmlSerializer itself does for Guid and DateTime values.
 */
using System;
using System.Xml.Serialization;

namespace GALTANEX.DeviceService.Configs
{
    [Serializable]
    [XmlRoot("ParamStore")]
    public class PSHeader
    {
        private Guid _guid;
        private string _configurationVersion;
        private string _key;
        private string _type;
        private string _modelNumber;
        private DateTime _createTime;
        private DateTime _modifiedTime;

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

        /// <summary>
        /// XML names are case-sensitive, so the element must be spelled RcdbVersion exactly; a
        /// lowercase rcdbversion element would be skipped as unknown and leave this property null.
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

        public string Key
        {
            get
            {
                return _key;
            }
            set
            {
                _key = value;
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

        public DateTime CreateTime
        {
            get
            {
                return _createTime;
            }
            set
            {
                _createTime = value;
            }
        }

        public DateTime ModifiedTime
        {
            get
            {
                return _modifiedTime;
            }
            set
            {
                _modifiedTime = value;
            }
        }
    }
}
