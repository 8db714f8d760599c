using System;
using System.IO;

namespace Eldavel.Mobile.Shared.Logging
{
    /// <summary>
    /// Appends lines to AppSettings.LogFilePath. Messages below LogLevel are dropped, and nothing is
    /// written before a log path is set. Logging never throws.
    /// </summary>
    public static class Logger
    {
        private static readonly object _lock = new object();

        public static LogLevel LogLevel { get; set; } = LogLevel.Info;

        public static void LogDebug(string className, string methodName, string message, params object[] data)
        {
            Write(LogLevel.Debug, className, methodName, message, data);
        }

        public static void LogInfo(string className, string methodName, string message, params object[] data)
        {
            Write(LogLevel.Info, className, methodName, message, data);
        }

        public static void LogError(string className, string methodName, string message, params object[] data)
        {
            Write(LogLevel.Error, className, methodName, message, data);
        }

        /// <summary>
        /// An exception the caller handled is logged as Error, an unhandled one as Fatal.
        /// </summary>
        public static void LogException(string className, string methodName, string message, Exception exception, string detail, bool isHandled = true, bool isFatal = false)
        {
            Write(isFatal ? LogLevel.Fatal : LogLevel.Error, className, methodName,
                $"{message} ({(isHandled ? "handled" : "unhandled")} {exception?.GetType().Name}: {exception?.Message})", new object[] { detail });
        }

        /// <summary>
        /// A line about one task, found in the log by its "Task {id}" mark.
        /// </summary>
        public static void MessageTaskLogger(LogLevel level, string className, string methodName, int taskId, string message)
        {
            Write(level, className, methodName, $"Task {taskId}: {message}", null);
        }

        private static void Write(LogLevel level, string className, string methodName, string message, object[] data)
        {
            var path = AppSettings.LogFilePath;
            if (level < LogLevel || string.IsNullOrEmpty(path))
            {
                return;
            }

            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {className}.{methodName}: {message}";
            if (data != null && data.Length > 0)
            {
                line += " " + data.ToJson();
            }

            try
            {
                lock (_lock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.AppendAllText(path, line + System.Environment.NewLine);
                }
            }
            catch (Exception)
            {
                // A full or missing disk must not stop the app.
            }
        }
    }
}
