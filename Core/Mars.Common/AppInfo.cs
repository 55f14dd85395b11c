using System;
using System.IO;
using Microsoft.Win32;

namespace Mars.Common
{
    /// <summary>
    /// The running program's name, settings folder and registry keys.
    /// </summary>
    public static class AppInfo
    {
        private const string CompanyKey = @"Software\quariVia\";

        /// <summary>
        /// The product name, set at start.
        /// </summary>
        public static string ProductName { get; set; }

        /// <summary>
        /// The folder that keeps the program's settings, profiles and log (created when missing).
        /// </summary>
        public static string SettingsFolder
        {
            get
            {
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "quariVia", ProductName ?? "quariVia");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>
        /// Opens the product's writable key, creating it when missing.
        /// </summary>
        public static RegistryKey OpenProductRegKey()
        {
            return Registry.CurrentUser.CreateSubKey(CompanyKey + ProductName);
        }

        /// <summary>
        /// Opens the program's key for reading; null when it does not exist.
        /// </summary>
        public static RegistryKey OpenAppRegKey()
        {
            return Registry.CurrentUser.OpenSubKey(CompanyKey + ProductName);
        }
    }
}
