/*
 * Carries a message code and an error code as two strings, which JsonHelper serialises under the
 * property names msgcode and errcode.
 */
namespace JALREVAN.WsJalrevanG10.Exceptions
{
    public class MsgCode
    {
        private string _msgcode;
        private string _errcode;

        public string msgcode
        {
            get { return _msgcode; }
            set { _msgcode = value; }
        }
        public string errcode
        {
            get { return _errcode; }
            set { _errcode = value; }
        }
    }

}
