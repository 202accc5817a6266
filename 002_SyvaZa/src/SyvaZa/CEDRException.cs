/*
 * Carries one message string, set by the constructor into the public Msg field.
 */
namespace SyvaZa
{
    public class CEDRException
    {
        public string Msg;

        public CEDRException(string Msg)
        {
            this.Msg = Msg;
        }
    }
 
}
