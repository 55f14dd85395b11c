/*
 * Handles the admin and profile commands of the main form's presenter. The settings lock, the
 * lock-on-exit flag and the admin password live in the core settings, and each change is saved at
 * once. Unlocking and changing the password ask for the admin password whenever one is stored; it
 * is kept as a SHA-256 hex hash and compared by hash. Profiles are saved, loaded and deleted
 * through ProfileService, and every load is followed by ApplySettings. ApplyLock disables the
 * commands that change settings while the settings are locked or a capture runs.
 * ProfileManagerForm lists the profiles and raises Loaded after each load.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Mars.Common.Profiles;
using Mars.quariVia.Core.Services;
using CoreSettings = Mars.quariVia.Core.Properties.Settings;

namespace Mars.quariVia.Core.UI
{
    /// <summary>
    /// The Admin menu and the Profile button: profiles, the settings lock and the admin password.
    /// </summary>
    public abstract partial class CoreMainFormPresenterBase
    {
        public ProfileService Profiles { get; set; }

        public IMessagingService MessagingService { get; set; }

        /// <summary>
        /// Locks or unlocks the settings; unlocking asks the admin password when one is set.
        /// </summary>
        protected void ToggleLockedMode()
        {
            // The password is asked only when unlocking; locking needs none.
            if (CoreSettings.Default.Locked && !AskPassword("Admin password:"))
                return;
            CoreSettings.Default.Locked = !CoreSettings.Default.Locked;
            CoreSettings.Default.Save();
            // Refreshes the interface so the new lock state shows.
            UpdateInterface();
        }

        protected void ToggleBlockOnExit()
        {
            CoreSettings.Default.BlockOnExit = !CoreSettings.Default.BlockOnExit;
            CoreSettings.Default.Save();
            // Refreshes the menu checks and the enabled states.
            ApplyLock();
        }

        /// <summary>
        /// Sets or changes the admin password: the current one first, the new one twice; empty removes it.
        /// </summary>
        protected void ChangePassword()
        {
            // Passes at once when no password is set, so the first password needs no old one.
            if (!AskPassword("Current admin password:"))
                return;
            // Null means the dialog was cancelled.
            var password = MessagingService.InputDialog("New admin password:", true);
            if (password == null)
                return;
            if (MessagingService.InputDialog("Repeat the new admin password:", true) != password)
            {
                MessagingService.Exclamation("The passwords do not match.");
                return;
            }
            // An empty entry stores "", which lets AskPassword pass without asking; anything else
            // is stored as a 64-character lowercase hex digest.
            CoreSettings.Default.AdminPassword = password.Length == 0 ? "" : Hash(password);
            CoreSettings.Default.Save();
        }

        protected void UpdateProfile()
        {
            // Without a current profile there is nothing to overwrite, so a name is asked for
            // instead.
            if (string.IsNullOrEmpty(Profiles.Current))
                NewProfile();
            else
                Profiles.Save(Profiles.Current);
        }

        protected void NewProfile()
        {
            var name = MessagingService.InputDialog("Profile name:", false);
            if (name == null)
                return;
            // A blank name or one with characters not allowed in file names is refused.
            if (name.Trim().Length == 0 || name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
            {
                MessagingService.Exclamation("Enter a name for the profile.");
                return;
            }
            // The name is saved without its surrounding spaces.
            Profiles.Save(name.Trim());
        }

        /// <summary>
        /// A dialog that lists the profiles, to load or delete one.
        /// </summary>
        protected void ShowProfileManager()
        {
            using (var form = new ProfileManagerForm(Profiles))
            {
                // Applies the settings after each load made in the dialog, which may happen
                // several times before it closes.
                form.Loaded += (s, e) => ApplySettings();
                form.ShowDialog(mainForm);
            }
        }

        /// <summary>
        /// A menu of the profiles under the Profile button, the current one checked.
        /// </summary>
        protected void ShowSelectProfileMenu()
        {
            // The menu is created once and kept on the button, then rebuilt each time it opens.
            var menu = btnSelectProfile.ContextMenuStrip ?? (btnSelectProfile.ContextMenuStrip = new ContextMenuStrip());
            menu.Items.Clear();
            foreach (var name in Profiles.Names)
                menu.Items.Add(new ToolStripMenuItem(name, null, (s, e) => LoadProfile(name)) { Checked = name == Profiles.Current });
            // A disabled placeholder stops an empty menu from showing.
            if (menu.Items.Count == 0)
                menu.Items.Add(new ToolStripMenuItem("(no profiles)") { Enabled = false });
            // Opens the menu just below the button.
            menu.Show(btnSelectProfile, 0, btnSelectProfile.Height);
        }

        private void LoadProfile(string name)
        {
            Profiles.Load(name);
            ApplySettings();
        }

        private bool AskPassword(string prompt)
        {
            // No stored password means every check passes.
            if (string.IsNullOrEmpty(CoreSettings.Default.AdminPassword))
                return true;
            var password = MessagingService.InputDialog(prompt, true);
            // Cancelling fails without showing an error message.
            if (password == null)
                return false;
            // The entry is hashed the same way as when it was set, then compared with the stored
            // digest.
            if (Hash(password) == CoreSettings.Default.AdminPassword)
                return true;
            MessagingService.Exclamation("Wrong password.");
            return false;
        }

        private static string Hash(string password)
        {
            // Gives the UTF-8 bytes' SHA-256 digest as two lowercase hex digits per byte.
            using (var sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(password)).Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// Disables what changes the settings while they are locked.
        /// </summary>
        private void ApplyLock()
        {
            var locked = CoreSettings.Default.Locked;
            miAdminLockSettings.Checked = locked;
            miLockOnExit.Checked = CoreSettings.Default.BlockOnExit;
            // These commands work only when the settings are unlocked and no capture is running.
            foreach (var item in new[] { miOptions, miProcessingSettings, miUpdateProfile, miNewProfile, miProfileManager })
                item.Enabled = !locked && !isCapturing.Value;
            btnProcessingSettings.Enabled = btnSelectProfile.Enabled = !locked && !isCapturing.Value;
        }
    }

    /// <summary>
    /// Lists the profiles, to load or delete one.
    /// </summary>
    public class ProfileManagerForm : Form
    {
        public readonly ListBox lstProfiles = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        public readonly Button btnLoad = new Button { Text = "Load" }, btnDelete = new Button { Text = "Delete" }, btnClose = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
        private readonly ProfileService profiles;

        public ProfileManagerForm(ProfileService profiles)
        {
            this.profiles = profiles;
            Text = "Profile manager";
            ClientSize = new System.Drawing.Size(320, 260);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = MinimizeBox = MaximizeBox = false;
            CancelButton = btnClose;
            var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            // With right-to-left flow, Close sits at the right edge.
            bar.Controls.AddRange(new Control[] { btnClose, btnDelete, btnLoad });
            Controls.AddRange(new Control[] { lstProfiles, bar });
            btnLoad.Click += (s, e) =>
            {
                if (lstProfiles.SelectedItem == null)
                    return;
                profiles.Load((string)lstProfiles.SelectedItem);
                // Loaded starts with an empty handler, so raising it needs no null check.
                Loaded(this, EventArgs.Empty);
                // Refilling moves the selection to the profile that is now current.
                Fill();
            };
            btnDelete.Click += (s, e) =>
            {
                if (lstProfiles.SelectedItem != null)
                    profiles.Delete((string)lstProfiles.SelectedItem);
                // Refilling drops the deleted name from the list.
                Fill();
            };
            Fill();
        }

        /// <summary>
        /// Raised after a profile was loaded.
        /// </summary>
        public event EventHandler Loaded = (s, e) => { };

        private void Fill()
        {
            lstProfiles.Items.Clear();
            lstProfiles.Items.AddRange(profiles.Names);
            lstProfiles.SelectedItem = profiles.Current;
        }
    }
}
