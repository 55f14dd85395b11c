using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Mars.Common;
using Mars.Common.Logging;
using Mars.quariVia.Core.Services;
using CoreSettings = Mars.quariVia.Core.Properties.Settings;

namespace Mars.quariVia.Core.Help
{
    /// <summary>
    /// Shows the help text shipped beside the program (Help.txt) and writes error reports.
    /// The maker's report server is not rebuilt: a report is one file in the folder the ErrorReportFolder
    /// setting names (by default ErrorReports in the settings folder).
    /// </summary>
    public class HelpService : IHelpService
    {
        private readonly ApplicationInformation appInfo;
        private readonly IMessagingService messaging;

        public HelpService(ApplicationInformation appInfo, IMessagingService messaging)
        {
            this.appInfo = appInfo;
            this.messaging = messaging;
        }

        public void ShowHelpContent()
        {
            var text = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help.txt"));
            var form = new Form { Text = appInfo.ProductName + " Help", Size = new Size(640, 520), StartPosition = FormStartPosition.CenterParent };
            // Endings are first collapsed to LF, then every LF becomes CRLF, so files with either
            // style break lines in the TextBox. For example, "a\nb\r\nc" becomes "a\r\nb\r\nc".
            var box = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill, Text = text.Replace("\r\n", "\n").Replace("\n", "\r\n") };
            form.Controls.Add(box);
            // Moves the caret to the start, so the text isn't shown all selected.
            form.Shown += (s, e) => box.Select(0, 0);
            // Owned by the first open form, or unowned when none is open.
            form.Show(Application.OpenForms.Cast<Form>().FirstOrDefault());
        }

        public void SendErrorReport()
        {
            var folder = CoreSettings.Default.ErrorReportFolder;
            // An empty setting means the default folder.
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(AppInfo.SettingsFolder, "ErrorReports");
            Directory.CreateDirectory(folder);
            // The name has one-second resolution. Two reports within the same second share a file,
            // and the later overwrites the earlier.
            var file = Path.Combine(folder, string.Format("ErrorReport-{0:yyyyMMdd-HHmmss}.txt", DateTime.Now));
            var mono = Type.GetType("Mono.Runtime");
            // Only Mono has this type. Its display name comes from a non-public static method; on
            // other runtimes "none" is written.
            var monoVersion = mono == null ? "none" : (string)mono.GetMethod("GetDisplayName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
            // With no log file yet, the report still gets written with an empty log section.
            var log = File.Exists(Log.FileName) ? File.ReadAllText(Log.FileName) : "";
            File.WriteAllText(file, string.Format("{0} {1}\r\nOS: {2}\r\nMono: {3}\r\nCLR: {4}\r\n\r\nLog:\r\n{5}",
                appInfo.ProductName, appInfo.Version, Environment.OSVersion, monoVersion, Environment.Version, log));
            messaging.Info("The error report was written to " + file);
        }
    }

    /// <summary>
    /// Reads the newest version from the address the UpdateAddress setting names: a file (relative to the
    /// program's folder) or an http address on this machine. The maker's update server is not rebuilt;
    /// stubs/UpdateServer/version.txt, copied beside the program, stands in for it.
    /// </summary>
    public class UpdaterService : IUpdaterService
    {
        private readonly ApplicationInformation appInfo;
        private readonly IMessagingService messaging;

        public UpdaterService(ApplicationInformation appInfo, IMessagingService messaging)
        {
            this.appInfo = appInfo;
            this.messaging = messaging;
        }

        public void CheckUpdate(bool silent)
        {
            var address = CoreSettings.Default.UpdateAddress;
            Version newest;
            try
            {
                using (var client = new WebClient())
                {
                    // Only an http or https prefix means download; anything else is read as a file
                    // relative to the program folder.
                    var text = address.StartsWith("http://") || address.StartsWith("https://")
                        ? client.DownloadString(address)
                        : File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, address));
                    // The trimmed text must have two to four numeric parts. "2" alone throws and
                    // is reported like any other failure.
                    newest = new Version(text.Trim());
                }
            }
            catch (Exception e)
            {
                // Every failure is logged, including network errors, a missing file, bad version
                // text or a null address. The user hears of it only when not silent.
                Log.ErrorFormat("Update check failed: {0}", e);
                if (!silent)
                    messaging.Exclamation("Could not check for updates at " + address + ":\n" + e.Message);
                return;
            }
            // Parts left out count as lower, so "1.2.0" is newer than "1.2". A newer version is
            // announced even when silent.
            if (newest > appInfo.Version)
                messaging.Info(string.Format("Version {0} is available (this is {1}).", newest, appInfo.Version));
            else if (!silent)
                messaging.Info(string.Format("{0} {1} is up to date.", appInfo.ProductName, appInfo.Version));
        }
    }
}
