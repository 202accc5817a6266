/*
 * Converts ExParams and MsgCode objects to and from JSON text. Each call creates a new
 * JavaScriptSerializer with default settings, so the calls share no state.
 */
using System.Web.Script.Serialization;
using JALREVAN.WsJalrevanG10.Exceptions;
using JALREVAN.StructInfo;

namespace JsonSerialization
{
    class JsonHelper
    {
        public static string SerializeParams(ExParams paramse)
        {
            JavaScriptSerializer obj = new JavaScriptSerializer();
            string objJStr = obj.Serialize(paramse);
            return objJStr;
        }

        public static ExParams DeserializeParams(string paramse)
        {
            JavaScriptSerializer obj = new JavaScriptSerializer();
            ExParams objRes = obj.Deserialize<ExParams>(paramse);
            return objRes;
        }

        /// <summary>
        /// FileOperationException.BuildErrorMessage uses this to produce its JSON form when the
        /// numeric code is to be shown.
        /// </summary>
        public static string SerializeMsgCode(MsgCode code)
        {
            var js = new JavaScriptSerializer();
            return js.Serialize(code);
        }

        public static MsgCode DeserializeMsgCode(string code)
        {
            var js = new JavaScriptSerializer();
            return js.Deserialize<MsgCode>(code);
        }
    }
}
