/*
 * Holds one access point definition as plain strings so that XmlSerializer can read or write it as
 * an <apn> element. Without XmlElement attributes, each public property maps to a child element
 * with exactly its name.
 */
using System;
using System.Xml.Serialization;

namespace JALREVAN.Plug.PushAPN.UI.Model
{
    [XmlRoot(ElementName = "apn")]
    [Serializable]
    public class APNDetailModel
    {
        public string name { get; set; }
        public string apn { get; set; }
        public string proxy { get; set; }
        public string port { get; set; }
        public string user { get; set; }
        public string password { get; set; }
        public string server { get; set; }
        public string mmsc { get; set; }
        public string mmsproxy { get; set; }
        public string mmsport { get; set; }
        public string mcc { get; set; }
        public string mnc { get; set; }
        public string authtype { get; set; }
        public string type { get; set; }
        public string protocol { get; set; }
        public string roaming_protocol { get; set; }
        public string carrier_enabled { get; set; }
        /// <summary>
        /// Kept as a string, the same form that ApnInfoViewModel.CombineBearerBitmask returns and
        /// SetBearerBitmask(string) accepts.
        /// </summary>
        public string bearer_bitmask { get; set; }
        public string mvno_type { get; set; }
        public string mvno_match_data { get; set; }
    }
}
