using log4net;

namespace JALREVAN.Common
{
    /// <summary>
    /// Log entry point of the plug-ins. Writes through log4net, whose configuration the host
    /// program loads.
    /// </summary>
    public static class LogHelper
    {
        private static readonly ILog logger = LogManager.GetLogger("JALREVAN.Common");

        public static void Error(string message)
        {
            logger.Error(message);
        }

        public static void Warn(string message)
        {
            logger.Warn(message);
        }
    }
}
