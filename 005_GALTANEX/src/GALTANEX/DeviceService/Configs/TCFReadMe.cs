/*
 * Maps an XML document with root element PublicTemplate onto five properties for XmlSerializer,
 * and gives every element name explicitly in lowercase or camel case.
 */
using System;
using System.Xml.Serialization;

namespace GALTANEX.DeviceService.Configs
{
    [Serializable]
    [XmlRoot("PublicTemplate")]
    public class TCFReadMe
    {

        private int _templatetype;
        private string _templateId;
        private string _modelnumber;
        private string _rcdbversion;
        private string _deviceType;

        /// <summary>
        /// Bound as int, so the element text must parse as an integer; any other text makes
        /// XmlSerializer deserialization throw, and a missing element leaves 0.
        /// </summary>
        [XmlElement("templatetype")]
        public int TemplateType
        {
            get
            {
                return _templatetype;
            }
            set
            {
                _templatetype = value;
            }
        }

        [XmlElement("templateId")]
        public string TemplateId
        {
            get
            {
                return _templateId;
            }
            set
            {
                _templateId = value;
            }
        }

        [XmlElement("modelnumber")]
        public string ModelNumber
        {
            get
            {
                return _modelnumber;
            }
            set
            {
                _modelnumber = value;
            }
        }

        /// <summary>
        /// Reads the lowercase rcdbversion element, unlike the RcdbVersion element used by PSHeader
        /// and TPHeader; XML names are case-sensitive, so the two spellings are not
        /// interchangeable.
        /// </summary>
        [XmlElement("rcdbversion")]
        public string ConfigurationVersion
        {
            get
            {
                return _rcdbversion;
            }
            set
            {
                _rcdbversion = value;
            }
        }


        [XmlElement("deviceType")]
        public string DeviceType
        {
            get
            {
                return _deviceType;
            }
            set
            {
                _deviceType = value;
            }
        }
    }
}
