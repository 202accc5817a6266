/*
 * Sends application messages to one log4net logger named "DeviceServiceLogger", fetched once in
 * the static constructor and shared by every static method. Each method checks a level flag on
 * that logger before writing, so disabled levels skip the log4net write call.
 */
using System;
using log4net;

namespace AppLogger
{
    /// <summary>
    /// 日志服务
    /// </summary>
    class LogHelper
    {
        static readonly ILog logger;
        /// <summary>
        /// A static constructor runs before the first call to any method, so logger is already set
        /// whenever a method reads it.
        /// </summary>
        static LogHelper()
        {
            logger = log4net.LogManager.GetLogger("DeviceServiceLogger");
        }
        public static void LogDebug(string message)
        {
            if (logger.IsInfoEnabled)
            {
                logger.Debug(message);
            }
        }
        public static void LogInfo(string message)
        {
            if (logger.IsInfoEnabled)
            {
                logger.Info(message);
            }
        }
        public static void LogInformation(string message)
        {
            if (logger.IsInfoEnabled)
            {
                logger.Info(message);
            }
        }
        public static void LogWarning(string message)
        {
            if (logger.IsWarnEnabled)
            {
                logger.Warn(message);
            }
        }
        /// <summary>
        /// The exception itself becomes the logged message object; LogErrorWithException instead
        /// pairs it with a separate text message.
        /// </summary>
        public static void LogException(Exception exception)
        {
            if (logger.IsErrorEnabled)
            {
                logger.Error(exception);
            }
        }
        public static void LogError(string message)
        {
            if (logger.IsErrorEnabled)
            {
                logger.Error(message);
            }
        }
        public static void LogErrorWithException(string message, Exception exception)
        {
            if (logger.IsErrorEnabled)
            {
                logger.Error(message, exception);
            }
        }
    }
}
