using System;

namespace Pritatro.Common.CommonLog
{
    /// <summary>
    /// The process log, written to the standard error stream.
    /// </summary>
    public class CommonLog
    {
        public enum LogLevel
        {
            LOG_LEVEL_ERROR,
            LOG_LEVEL_FATAL
        }

        public static void Loging(string message, LogLevel level)
        {
            Console.Error.WriteLine(String.Concat(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), " ", level, " ", message));
        }
    }
}
