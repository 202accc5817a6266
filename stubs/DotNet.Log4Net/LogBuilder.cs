// Stand-in for the outside DotNet.Log4Net library (not served by any registry): hands on to log4net.
using log4net;

namespace DotNet.Log4Net
{
    public static class LogBuilder
    {
        public static ILog Logger
        {
            get { return LogManager.GetLogger(typeof(LogBuilder)); }
        }
    }
}
