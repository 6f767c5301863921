/*
 * Writes the installer's log: time-stamped lines appended to a file in the system temp folder,
 * which outlives the installer's own temp folder.
 */
using System;
using System.IO;

namespace Installer.Helpers
{
    public static class LogHelper
    {
        private static readonly object _syncRoot = new object();

        private static readonly string _logFilePath = Path.Combine(Path.GetTempPath(), "Installer.log");

        public static void Debug(string message)
        {
            Write("DEBUG", message);
        }

        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        /// <summary>
        /// The messages of the exception and its inner ones
        /// </summary>
        public static string ExceptionMessage(this Exception ex)
        {
            string message = string.Empty;

            for (Exception current = ex; current != null; current = current.InnerException)
            {
                message += (message.Length > 0 ? " -> " : string.Empty) + current.Message;
            }

            return message;
        }

        private static void Write(string level, string message)
        {
            try
            {
                lock (_syncRoot)
                {
                    File.AppendAllText(_logFilePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}{Environment.NewLine}");
                }
            }
            catch (Exception)
            {
                // The log must never stop the installer.
            }
        }
    }
}
