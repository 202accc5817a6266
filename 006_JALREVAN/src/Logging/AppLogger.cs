using log4net;
using log4net.Core;

namespace Logging
{
    /// <summary>
    /// 归档公共文件日志
    /// </summary>
    class AppLogger
    {
        /// <summary>
        /// Every method writes to the one logger named "MainLogger"; log4net configuration decides
        /// where output goes.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("MainLogger");

        /// <summary>
        /// 跟踪日志
        /// </summary>
        /// <param name="message">出错信息</param>
        public static void LogDebug(string message)
        {
            // Debug output is gated on the Info level, so it is attempted whenever Info is enabled
            // and is then filtered by log4net's own Debug check.
            if (_logger.IsInfoEnabled) _logger.Debug(message);
        }

        /// <summary>
        /// 逐步跟踪日志: log4net's Trace level, below Debug
        /// </summary>
        /// <param name="message">出错信息</param>
        public static void LogTrace(string message)
        {
            if (_logger.Logger.IsEnabledFor(Level.Trace)) _logger.Logger.Log(typeof(AppLogger), Level.Trace, message, null);
        }

        /// <summary>
        /// 子任务详细日志
        /// </summary>
        /// <param name="message">出错信息</param>
        public static void LogInfo(string message)
        {
            if (_logger.IsInfoEnabled) _logger.Info(message);
        }

        /// <summary>
        /// 显示器显示
        /// </summary>
        /// <param name="message">出错信息</param>
        public static void LogInfoAndConsole(string message)
        {
            try
            {
                if (_logger.IsInfoEnabled) _logger.Info(message);
            }
            finally
            {
                // In finally so the console line is written even if logging throws.
                System.Console.WriteLine(message);
            }
        }

        /// <summary>
        /// 警告数据归档日志
        /// </summary>
        /// <param name="message">出错信息</param>
        public static void LogWarning(string message)
        {
            if (_logger.IsWarnEnabled) _logger.Warn(message);
        }

        /// <summary>
        /// 警告日志
        /// </summary>
        /// <param name="message">描述</param>
        /// <param name="exception">异常</param>
        public static void LogWarningWithException(string message, System.Exception exception)
        {
            if (_logger.IsWarnEnabled) _logger.Warn(message, exception);
        }

        /// <summary>
        /// 错误数据归档日志
        /// </summary>
        /// <param name="exception">异常</param>
        public static void LogException(System.Exception exception)
        {
            // Logs only the exception with no message text.
            if (_logger.IsErrorEnabled) _logger.Error(exception);
        }

        /// <summary>
        /// 错误日志
        /// </summary>
        /// <param name="message">描述</param>
        public static void LogError(string message)
        {
            if (_logger.IsErrorEnabled) _logger.Error(message);
        }

        /// <summary>
        /// 出错的日志
        /// </summary>
        /// <param name="message">描述</param>
        /// <param name="exception">异常</param>
        public static void LogErrorWithException(string message, System.Exception exception)
        {
            if (_logger.IsErrorEnabled) _logger.Error(message, exception);
        }
    }
}
