using System;
using System.IO;

namespace Mars.Common.Logging
{
    /// <summary>
    /// Appends messages to the program's log file in its settings folder.
    /// </summary>
    public static class Log
    {
        private static readonly object SyncRoot = new object();

        /// <summary>
        /// The log file's path.
        /// </summary>
        public static string FileName
        {
            get { return Path.Combine(AppInfo.SettingsFolder, "log.txt"); }
        }

        public static void Error(string message)
        {
            lock (SyncRoot)
                File.AppendAllText(FileName, string.Format("{0:yyyy-MM-dd HH:mm:ss} ERROR {1}{2}", DateTime.Now, message, Environment.NewLine));
        }

        public static void ErrorFormat(string format, params object[] args)
        {
            Error(string.Format(format, args));
        }
    }
}
