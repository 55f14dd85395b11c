/*
 * Drives the Admin menu's profile and lock commands through App, typing answers through the
 * Messages queue. Each test checks both the window's state and the settings saved when the App is
 * disposed. The profile test relies on the order of the static profile events. The manager test
 * posts its dialog command and waits for the form. The lock test reopens the program to check that
 * Block on exit keeps the lock.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mars.Common;
using Mars.quariVia.Core.UI;
using Mars.quariVia.PhotoProcessor.Gui;
using Mars.quariVia.PhotoProcessor.Gui.Browser;
using Xunit;
using CoreSettings = Mars.quariVia.Core.Properties.Settings;

namespace Tests
{
    public class AdminTests
    {
        private static string ProfileFile(string name)
        {
            return Path.Combine(AppInfo.SettingsFolder, "Profiles", name + ".xml");
        }

        /// <summary>
        /// Clearing the earlier messages lets Last refer to this command; the inputs answer the
        /// InputDialog calls in order, and any call past them gets null.
        /// </summary>
        private static void Admin(App app, string command, params string[] inputs)
        {
            app.Messages.Shown.Clear();
            foreach (var input in inputs)
                app.Messages.Inputs.Enqueue(input);
            App.Run(() => app.Menu("Admin", command).PerformClick());
        }

        [Fact]
        public void ProfilesAreSavedUpdatedAndChosenWithTheProfileButton()
        {
            var first = TestEnvironment.NewFolder("first");
            var second = TestEnvironment.NewFolder("second");
            var events = new System.Collections.Generic.List<string>();
            object module = null;
            PhotoProcessorGuiModuleAppSettings.ProfileSaving += (s, e) => events.Add("saving");
            PhotoProcessorGuiModuleAppSettings.ProfileUpdated += (s, e) => { module = s; events.Add("updated " + e.Data); };
            PhotoProcessorGuiModuleAppSettings.ProfileChanged += (s, e) => events.Add("changed " + e.Data);
            // Adds modified only when the sender is the object that raised ProfileUpdated; a raise
            // from anything else adds an empty entry.
            PhotoProcessorGuiModuleAppSettings.LatestProfileModified += (s, e) => events.Add(s == module ? "modified" : "");
            using (var app = new App(first))
            {
                // Small icons are chosen before the first profile is saved, so loading first later
                // must bring them back.
                App.Run(() => app.Menu("Explorer", "Small icons").PerformClick());
                // A blank name is refused with a message and raises no profile event.
                Admin(app, "New profile...", " ");
                Assert.Equal("Enter a name for the profile.", app.Messages.Shown.Last());
                Admin(app, "New profile...", "first");
                Assert.Equal(new[] { "saving", "updated first" }, events);
                App.Run(() => app.Browser.Navigate(second));
                // Leaving the folder the profile was saved with marks the latest profile as
                // modified.
                Assert.Contains("modified", events);
                Admin(app, "New profile...", "second");
                App.Run(() => app.Menu("Explorer", "Large icons").PerformClick());
                Admin(app, "Update profile");
                // Update profile rewrites second with the large-icons size, which the file holds
                // as 160, 160.
                Assert.Contains("160, 160", File.ReadAllText(ProfileFile("second")));
                // A hand-written profile naming an unknown setting; choosing it from the menu is
                // expected to throw.
                File.WriteAllText(ProfileFile("gone"), "<profile><module id=\"Core\"><setting name=\"Gone\" /></module></profile>");

                App.Run(() => app.Button("Profile").PerformClick());
                var menu = App.Run(() => app.Button("Profile").ContextMenuStrip.Items.Cast<ToolStripMenuItem>().ToArray());
                // The profile saved or updated last is the checked one.
                Assert.True(App.Run(() => menu.Single(i => i.Text == "second").Checked));
                App.Run(() => menu.Single(i => i.Text == "first").PerformClick());
                Assert.Equal("changed first", events.Last());
                // Choosing first restores both the folder and the small icons it was saved with.
                Assert.Equal(first, App.Run(() => app.Browser.AbsolutePath));
                Assert.Equal(ThumbnailSize.Small, App.Run(() => app.Browser.ImageSize));
                Assert.ThrowsAny<System.Exception>(() => App.Run(() => menu.Single(i => i.Text == "gone").PerformClick()));
                App.Run(() => app.Browser.Navigate(second));
                Assert.Equal("modified", events.Last());
            }
            // Dispose reloaded the settings, so this is the saved value.
            Assert.Equal("first", CoreSettings.Default.CurrentProfile);
        }

        [Fact]
        public void ProfileManagerLoadsAndDeletesProfiles()
        {
            var folder = TestEnvironment.NewFolder("managed");
            using (var app = new App(folder))
            {
                Admin(app, "New profile...", "managed");
                App.Run(() => app.Browser.Navigate(TestEnvironment.NewFolder()));
                // The test uses Post and not Run because the manager is modal and Run would not
                // return until it closed; WaitFor then polls until the form is open.
                App.Post(() => app.Menu("Admin", "Profile manager...").PerformClick());
                App.WaitFor(() => Application.OpenForms.OfType<ProfileManagerForm>().Any());
                App.Run(() =>
                {
                    var manager = Application.OpenForms.OfType<ProfileManagerForm>().Single();
                    manager.lstProfiles.SelectedItem = "managed";
                    manager.btnLoad.PerformClick();
                    Assert.Equal(folder, app.Browser.AbsolutePath);
                    manager.btnDelete.PerformClick();
                    Assert.DoesNotContain("managed", manager.lstProfiles.Items.Cast<string>());
                    manager.Close();
                });
            }
            Assert.False(File.Exists(ProfileFile("managed")));
            // Deleting the current profile leaves the current profile empty.
            Assert.Equal("", CoreSettings.Default.CurrentProfile);
        }

        [Fact]
        public void LockDisablesTheSettingsCommandsAndUnlockingNeedsThePassword()
        {
            using (var app = new App(TestEnvironment.NewFolder()))
            {
                // With no password set, the command asks for the new one twice and refuses entries
                // that differ.
                Admin(app, "Password...", "secret", "other");
                Assert.Equal("The passwords do not match.", app.Messages.Shown.Last());
                Admin(app, "Password...", "secret", "secret");
                // Once a password is set, the command asks for it first, and a wrong one ends the
                // command.
                Admin(app, "Password...", "wrong");
                Assert.Equal("Wrong password.", app.Messages.Shown.Last());
                Admin(app, "Block parameters");
                app.Select();
                // Only the Block parameters check is set; the options, processing settings,
                // profile button and both profile-saving commands are disabled while locked.
                Assert.Equal(new[] { true, false, false, false, false, false }, App.Run(() => new[]
                {
                    app.Menu("Admin", "Block parameters").Checked, app.Menu("File", "Options...").Enabled, app.Button("Processing settings").Enabled,
                    app.Button("Profile").Enabled, app.Menu("Admin", "New profile...").Enabled, app.Menu("Admin", "Update profile").Enabled,
                }));
                // Unlocking asks for the password; a wrong one leaves the lock in place.
                Admin(app, "Block parameters", "wrong");
                Assert.True(CoreSettings.Default.Locked);
                Admin(app, "Block parameters", "secret");
                Assert.True(App.Run(() => app.Menu("File", "Options...").Enabled));
                Admin(app, "Block on exit");
            }
            // Without a path the App opens with the saved settings; with Block on exit set, the
            // lock is on again at start.
            using (var app = new App())
            {
                Assert.True(App.Run(() => app.Menu("Admin", "Block on exit").Checked && app.Menu("Admin", "Block parameters").Checked));
                Admin(app, "Block on exit");
                Admin(app, "Block parameters", "secret");
                // The current password, then an empty new one twice, clears the password.
                Admin(app, "Password...", "secret", "", "");
            }
            Assert.False(CoreSettings.Default.Locked);
            Assert.Equal("", CoreSettings.Default.AdminPassword);
        }
    }
}
