/*
 * Maps an XML document with root element xml onto a list of parameter entries. Each entry is
 * written as one element, with its id, opcode, arg1, arg2 and value as attributes. Both
 * constructors leave arg1 and arg2 at "-1" unless they are overwritten later.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JALREVAN.StructInfo
{
    [System.Serializable]
    [XmlRoot("xml")]
    public class CpsTemplate
    {
        public List<parameter> paramInfo { get; set; }
    }

    [System.Serializable]
    public class parameter
    {
        [XmlIgnore]
        private const string defaultArgs = "-1";

        [XmlAttribute("id")]
        public int id { get; set; }

        [XmlAttribute("opcode")]
        public int opcode { get; set; }

        [XmlAttribute("arg1")]
        public string arg1 { get; set; }

        [XmlAttribute("arg2")]
        public string arg2 { get; set; }

        [XmlAttribute("value")]
        public string value { get; set; }

        /// <summary>
        /// XmlSerializer calls this constructor when it deserializes, so an element that lacks an
        /// arg1 or arg2 attribute keeps "-1" for it.
        /// </summary>
        public parameter()
        {
            SetDefaultValue();
        }

        public parameter(int id, int opCode, string value) : this()
        {
            this.id = id;
            this.opcode = opCode;
            this.value = value;
        }

        private void SetDefaultValue()
        {
            this.arg1 = defaultArgs;
            this.arg2 = defaultArgs;
        }


    }
}
