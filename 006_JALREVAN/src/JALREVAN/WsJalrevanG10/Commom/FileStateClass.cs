/*
 * Holds mutable progress state. The total defaults to 100 and the proportion defaults to 1.
 */
namespace JALREVAN.WsJalrevanG10.Commom
{
    public class FileStateClass
    {
        public FileStateClass()
        {
            totalprogress = 100;
            Proportion = 1f;
        }
        public int progress;
        public int totalprogress;
        public float Proportion;
        public bool isyichang;
    }
}
