/*
 * Covers the main window as a whole: its title, menus, command buttons and status bar, folder
 * browsing and live refresh, the extension filter, typing to select, thumbnail size and view,
 * which commands a selection enables, the Options and Processing settings dialogs, and closing.
 * Pictures builds a fresh folder that the browser lists as three entries. Several tests check that
 * a setting survives a restart by disposing one App and starting another on the same folder, then
 * reset that setting so later tests start clean.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mars.Common.Controls;
using Mars.quariVia.Core.Options;
using Mars.quariVia.PhotoProcessor.Gui.Browser;
using Xunit;
using GuiSettings = Mars.quariVia.PhotoProcessor.Gui.Properties.Settings;

namespace Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Returns a new folder listed as zfolder, a.jpg, b.png. The text file is never listed, as
        /// the three-entry checks below show.
        /// </summary>
        private static string Pictures()
        {
            var folder = TestEnvironment.NewFolder("pictures");
            Directory.CreateDirectory(Path.Combine(folder, "zfolder"));
            TestEnvironment.Picture(folder, "a.jpg", 640, 480);
            TestEnvironment.Picture(folder, "b.png");
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a picture");
            return folder;
        }

        [Fact]
        public void StartShowsTheWindowWithItsMenusButtonsAndTheLastFolder()
        {
            var folder = Pictures();
            using (var app = new App(folder))
            {
                App.Run(() =>
                {
                    Assert.Equal("ID Photo Processor", app.Form.Text);
                    Assert.NotNull(app.Form.Icon);
                    // Admin and Help are moved to the end, Help last, by a stable sort, so the
                    // other menus keep their own order. Items without Text are named by their
                    // ToolTipText.
                    Assert.Equal(new[] { "File", "Explorer", "Actions", "Capture", "Admin", "Help" },
                        app.Form.MainMenu.Items.OfType<ToolStripMenuItem>().Select(i => i.Text ?? i.ToolTipText).OrderBy(t => t == "Admin" || t == "Help").ThenBy(t => t == "Help"));
                    // Buttons are compared in order from top to bottom.
                    Assert.Equal(new[] { "Process to TWAIN", "Process to file", "Process to clipboard", "Processing settings", "Profile", "Close" },
                        app.Form.CommandsPanel.Controls.OfType<CommandButton>().OrderBy(b => b.Top).Select(b => b.Text));
                    Assert.NotNull(App.Find<StatusStrip>(app.Form));
                    Assert.Equal(folder, app.Browser.AbsolutePath);
                });
            }
            // With no stored path, the browser opens the user's Personal folder.
            GuiSettings.Default.Path = "";
            using (var app = new App())
                Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.Personal), App.Run(() => app.Browser.AbsolutePath));
        }

        [Fact]
        public void BrowsingListsFoldersFirstThenPicturesAndFollowsTheDisk()
        {
            var folder = Pictures();
            using (var app = new App(Path.GetDirectoryName(folder)))
            {
                // The parent holds only the pictures folder.
                Assert.Equal(new[] { "pictures" }, app.Items);
                app.Select("pictures");
                // Raising OnItemActivate on the selected folder opens it, as a double-click would.
                App.Run(() => App.Raise(app.ListView, "OnItemActivate", EventArgs.Empty));
                // Folders come first, then pictures, and the text file is left out.
                Assert.Equal(new[] { "zfolder", "a.jpg", "b.png" }, app.Items);

                // A rename, an addition and a deletion happen on disk while the app runs, and the
                // list must follow on its own.
                File.Move(Path.Combine(folder, "b.png"), Path.Combine(folder, "c.png"));
                TestEnvironment.Picture(folder, "d.bmp");
                File.Delete(Path.Combine(folder, "a.jpg"));
                App.WaitFor(() => app.Items.SequenceEqual(new[] { "zfolder", "c.png", "d.bmp" }));

                // btnFolderUp is a private field, clicked through reflection. Backspace in the
                // list view must have the same effect.
                App.Run(() => App.Field<Button>(app.Browser, "btnFolderUp").PerformClick());
                Assert.Equal(Path.GetDirectoryName(folder), App.Run(() => app.Browser.AbsolutePath));
                App.Run(() => app.Browser.Navigate(folder));
                App.Run(() => App.Raise(app.ListView, "OnKeyDown", new KeyEventArgs(Keys.Back)));
                Assert.Equal(Path.GetDirectoryName(folder), App.Run(() => app.Browser.AbsolutePath));

                var folderBox = App.Find<GongSolutions.Shell.ShellComboBox>(app.Form);
                App.Run(() =>
                {
                    // Browsing is at the pictures folder's parent here, so entry Count - 2 is one
                    // level above that, and entry 0 is the root.
                    folderBox.SelectedIndex = folderBox.Items.Count - 2;
                    App.Raise(folderBox, "OnSelectionChangeCommitted", EventArgs.Empty);
                });
                Assert.Equal(Path.GetDirectoryName(Path.GetDirectoryName(folder)), App.Run(() => app.Browser.AbsolutePath));
                App.Run(() =>
                {
                    folderBox.SelectedIndex = 0;
                    App.Raise(folderBox, "OnSelectionChangeCommitted", EventArgs.Empty);
                });
                Assert.Equal("/", App.Run(() => app.Browser.AbsolutePath));
                Assert.Contains("tmp", app.Items);
                // With nothing selected, status item 3 still ends in KB.
                Assert.EndsWith(" KB", App.Run(() => App.Find<StatusStrip>(app.Form).Items[3].Text));
            }
        }

        [Fact]
        public void UntickedExtensionIsHiddenAndKeptAfterRestart()
        {
            var folder = Pictures();
            using (var app = new App(folder))
            {
                var extensions = App.Find<CheckedListComboBox>(app.Form);
                App.Run(() =>
                {
                    // The change is applied by calling the DropDownClosed handler, read from a
                    // private field, as closing the dropdown would.
                    extensions.SetItemChecked(extensions.Items.IndexOf(".png"), false);
                    App.Field<EventHandler>(extensions, "DropDownClosed")(extensions, EventArgs.Empty);
                });
                Assert.Equal(new[] { "zfolder", "a.jpg" }, app.Items);
            }
            // A second App on the same folder still hides .png, so the filter was saved. It is
            // cleared and saved afterwards for later tests.
            using (var app = new App(folder))
                Assert.Equal(new[] { "zfolder", "a.jpg" }, app.Items);
            GuiSettings.Default.ExtensionsFilter = null;
            GuiSettings.Default.Save();
        }

        [Fact]
        public void TypingTheFirstLettersSelectsTheFile()
        {
            var folder = Pictures();
            using (var app = new App(folder))
            {
                Assert.Equal(3, app.Items.Length);
                var box = App.Run(() => App.Find<FileNameComboBox>(app.Form));
                App.Run(() =>
                {
                    // Typing "b" in the list fills the file name box with the first match, and
                    // Enter there selects that file.
                    App.Raise(app.ListView, "OnKeyPress", new KeyPressEventArgs('b'));
                    Assert.Equal("b.png", box.Text);
                    App.Raise(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                });
                Assert.Equal(new[] { "b.png" }, App.Run(() => app.Browser.SelectedItems.Select(i => i.DisplayName).ToArray()));
                App.Run(() =>
                {
                    // new.jpg is created inside the same App.Run block, before the list can show
                    // it, so Enter on its name leaves b.png selected.
                    File.Copy(Path.Combine(folder, "a.jpg"), Path.Combine(folder, "new.jpg"));
                    box.Text = "new.jpg";
                    App.Raise(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                    Assert.Equal("b.png", app.Browser.SelectedItems.Single().DisplayName);
                });
            }
        }

        [Fact]
        public void ThumbnailSizeAndViewFollowTheExplorerMenuAndTheSizeIsKept()
        {
            var folder = Pictures();
            using (var app = new App(folder))
            {
                // Waits until item 1 has an image index above 1 before the size is changed.
                App.WaitFor(() => app.ListView.Items[1].ImageIndex > 1);
                // The size entries behave as a group: only the chosen one is checked.
                App.Run(() => app.Menu("Explorer", "Large icons").PerformClick());
                App.Run(() =>
                {
                    Assert.Equal(ThumbnailSize.Large, app.Browser.ImageSize);
                    Assert.True(app.Menu("Explorer", "Large icons").Checked);
                    Assert.False(app.Menu("Explorer", "Medium icons").Checked);
                    app.Menu("Explorer", "Details").PerformClick();
                    Assert.Equal(View.Details, app.ListView.View);
                    Assert.True(app.ListView.Columns.Count > 1);
                    app.Menu("Explorer", "List").PerformClick();
                    Assert.Equal(View.List, app.ListView.View);
                });
            }
            // Large icons are restored on the next start. The test then sets Medium again for
            // later tests.
            using (var app = new App(folder))
            {
                Assert.Equal(ThumbnailSize.Large, App.Run(() => app.Browser.ImageSize));
                App.Run(() => app.Menu("Explorer", "Medium icons").PerformClick());
            }
        }

        [Fact]
        public void CaptureCommandsAreEnabledOnlyWithASelection()
        {
            using (var app = new App(Pictures()))
            {
                // Returns the enabled state of the TWAIN button, the file button and the clipboard
                // menu entry, in that order.
                Func<bool[]> enabled = () => App.Run(() => new[] { app.Button("Process to TWAIN").Enabled, app.Button("Process to file").Enabled, app.Menu("Capture", "Process to clipboard").Enabled });
                Assert.Equal(new[] { false, false, false }, enabled());
                App.Run(() => app.Menu("Explorer", "Select all").PerformClick());
                Assert.Equal(Keys.Control | Keys.A, App.Run(() => app.Menu("Explorer", "Select all").ShortcutKeys));
                Assert.Equal(3, App.Run(() => app.Browser.SelectedItems.Length));
                // Select all picks all three entries, including the folder. File and clipboard are
                // enabled, while TWAIN stays off because no --twain argument was given.
                Assert.Equal(new[] { false, true, true }, enabled());
            }
            using (var app = new App(Pictures(), new[] { "--twain", "transfer.jpg" }))
            {
                app.Select("a.jpg");
                Assert.True(App.Run(() => app.Button("Process to TWAIN").Enabled));
            }
        }

        [Fact]
        public void StatusBarShowsTheSelectedPictureAndIsClearedForAFolder()
        {
            using (var app = new App(Pictures()))
            {
                Func<string[]> status = () => App.Run(() => App.Find<StatusStrip>(app.Form).Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray());
                // For a picture, the items show its name, its size in KB, its pixel size, and a
                // fourth value also in KB.
                app.Select("a.jpg");
                var shown = status();
                Assert.Equal("a.jpg", shown[0]);
                Assert.EndsWith(" KB", shown[1]);
                Assert.Equal("640 x 480 px", shown[2]);
                Assert.EndsWith(" KB", shown[3]);
                app.Select("zfolder");
                // Selecting a folder empties the first three items.
                Assert.Equal(new[] { "", "" }, status().Skip(1).Take(2));
                Assert.Equal("", status()[0]);
            }
        }

        /// <summary>
        /// Clicks the menu item, changes the options dialog and closes it with the named button.
        /// </summary>
        private static string[] ChangeOptions(App app, ToolStripMenuItem item, Action<OptionsForm> change, string button)
        {
            // Posted so the click is not waited on while the dialog is open. The test polls until
            // the form appears and, at the end, until it is gone.
            App.Post(() => item.PerformClick());
            App.WaitFor(() => Application.OpenForms.OfType<OptionsForm>().Any());
            var shown = App.Run(() =>
            {
                var dialog = Application.OpenForms.OfType<OptionsForm>().Single();
                // The page list is read before the change, so callers can check which pages each
                // entry point offers.
                var pages = dialog.lstPages.Items.Cast<string>().ToArray();
                change(dialog);
                (button == "OK" ? dialog.btnOk : dialog.btnCancel).PerformClick();
                return pages;
            });
            App.WaitFor(() => !Application.OpenForms.OfType<OptionsForm>().Any());
            return shown;
        }

        /// <summary>
        /// Shows a page by selecting its name, then sets the single check box with that caption on
        /// the page panel.
        /// </summary>
        private static void Tick(OptionsForm dialog, string page, string text, bool value)
        {
            dialog.lstPages.SelectedItem = page;
            App.All(dialog.pnlPage).OfType<CheckBox>().Single(c => c.Text == text).Checked = value;
        }

        [Fact]
        public void OptionsApplyOnOkAndAreKeptAfterRestartWhileCancelKeepsTheOldValues()
        {
            // Starts with extensions shown, so the first change is visible in the list.
            GuiSettings.Default.ShowFileExtension = true;
            var folder = Pictures();
            using (var app = new App(folder))
            {
                var pages = ChangeOptions(app, app.Menu("File", "Options..."), d => Tick(d, "Processor", "Show file extension", false), "OK");
                Assert.Equal(new[] { "Processor", "External tools" }, pages);
                // Without extensions the names read a and b, and the list updates after OK without
                // a restart.
                App.WaitFor(() => app.Items.SequenceEqual(new[] { "zfolder", "a", "b" }));
                // Cancel discards the unticked "Process subfolders", which stays true, as checked
                // below.
                ChangeOptions(app, app.Menu("File", "Options..."), d => Tick(d, "Processor", "Process subfolders", false), "Cancel");
            }
            Assert.False(GuiSettings.Default.ShowFileExtension);
            Assert.True(GuiSettings.Default.ProcessSubfolders);
            using (var app = new App(folder))
            {
                Assert.Equal(new[] { "zfolder", "a", "b" }, app.Items);
                // Turns extensions back on with OK so later tests see them.
                ChangeOptions(app, app.Menu("File", "Options..."), d => Tick(d, "Processor", "Show file extension", true), "OK");
            }
        }

        [Fact]
        public void ProcessingSettingsShowEveryPageAndKeepTheFilesPageValues()
        {
            using (var app = new App(Pictures()))
            {
                // Processing settings offers the Files page besides Processor, and ticking "Remove
                // source" with OK sets Remove.
                var pages = ChangeOptions(app, app.Menu("File", "Processing settings"), d => Tick(d, "Files", "Remove source", true), "OK");
                Assert.Contains("Files", pages);
                Assert.Contains("Processor", pages);
                // The Processing settings button opens the same dialog, closed here with Cancel.
                App.Post(() => app.Button("Processing settings").PerformClick());
                App.WaitFor(() => Application.OpenForms.OfType<OptionsForm>().Any());
                App.Run(() => Application.OpenForms.OfType<OptionsForm>().Single().btnCancel.PerformClick());
            }
            Assert.True(GuiSettings.Default.Remove);
            // Reset and saved so later runs do not remove their sources.
            GuiSettings.Default.Remove = false;
            GuiSettings.Default.Save();
        }

        [Fact]
        public void ExitAndCloseEndTheProgramAndSaveTheSettings()
        {
            var folder = Pictures();
            var app = new App(folder);
            // Navigates to the subfolder so the saved Path differs from the start folder.
            App.Run(() => app.Browser.Navigate(Path.Combine(folder, "zfolder")));
            App.Run(() => app.Menu("File", "Exit").PerformClick());
            Assert.False(App.Run(() => app.Form.Visible));
            // Reload reads the settings back from storage, proving Exit wrote them while only
            // hiding the form.
            GuiSettings.Default.Reload();
            // Path is compared through Uri.LocalPath, so the stored form may be a file URI or a
            // plain absolute path.
            Assert.Equal(Path.Combine(folder, "zfolder"), new Uri(GuiSettings.Default.Path).LocalPath);
            // No using block wraps these Apps; only their containers are disposed, once after each
            // half.
            app.Container.Dispose();

            app = new App(folder);
            // Close disposes the main form.
            App.Run(() => app.Button("Close").PerformClick());
            Assert.True(App.Run(() => app.Form.IsDisposed));
            app.Container.Dispose();
        }
    }
}
