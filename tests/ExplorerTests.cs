/*
 * Drives the file list of the running window. Files dropped on empty space are copied into the
 * shown folder, and files dropped on a subfolder with the Move effect end up inside it. The
 * Properties dialog reports the name, folder, pixel size and dates. External tools are added in
 * the Options dialog, are enabled only with a selection, are reported when their command fails,
 * and also run after Process to file. Each test starts an App on a fresh folder and reaches
 * controls through App.Run. The tools test resets the shared GUI settings before and after, since
 * they persist across tests.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mars.quariVia.Core.Options;
using Mars.quariVia.PhotoProcessor.Gui.Services;
using Xunit;
using GuiSettings = Mars.quariVia.PhotoProcessor.Gui.Properties.Settings;

namespace Tests
{
    public class ExplorerTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder.
        /// </summary>
        private readonly string folder = TestEnvironment.NewFolder("explorer");

        /// <summary>
        /// Builds the event a real drop would carry: a FileDrop data object, the point converted to
        /// screen coordinates because DragEventArgs reports screen positions, all effects allowed,
        /// and the given effect as the chosen one. It then raises OnDragDrop directly on the list
        /// view.
        /// </summary>
        private static void Drop(App app, string[] files, Point point, DragDropEffects effect)
        {
            App.Run(() =>
            {
                var screen = app.ListView.PointToScreen(point);
                App.Raise(app.ListView, "OnDragDrop", new DragEventArgs(new DataObject(DataFormats.FileDrop, files), 0, screen.X, screen.Y, DragDropEffects.All, effect));
            });
        }

        [Fact]
        public void DroppedFilesAreCopiedIntoTheFolderAndMovedWithShift()
        {
            Directory.CreateDirectory(Path.Combine(folder, "inner"));
            var other = TestEnvironment.NewFolder("other");
            var a = TestEnvironment.Picture(other, "a.jpg");
            var b = TestEnvironment.Picture(other, "b.jpg");
            using (var app = new App(folder))
            {
                // A point near the bottom-right corner of the client area is used as empty space,
                // so the drop targets the shown folder rather than an item.
                var empty = App.Run(() => new Point(app.ListView.ClientSize.Width - 5, app.ListView.ClientSize.Height - 5));
                Drop(app, new[] { a }, empty, DragDropEffects.Copy);
                // With Copy the source stays where it was.
                Assert.True(File.Exists(a));
                Assert.Contains("a.jpg", app.Items);
                // Item 0 is the "inner" subfolder, because folders are listed first. Its centre
                // becomes the drop point for the move.
                var inner = App.Run(() => app.ListView.Items[0].Bounds);
                // The second path is the copy made above, already inside the shown folder, so a
                // file from elsewhere and a local one are both moved into the subfolder.
                Drop(app, new[] { b, Path.Combine(folder, "a.jpg") }, new Point(inner.X + inner.Width / 2, inner.Y + inner.Height / 2), DragDropEffects.Move);
            }
            // Move removes b from the other folder. These checks run after the app is disposed.
            Assert.False(File.Exists(b));
            Assert.Equal(new[] { "a.jpg", "b.jpg" }, Directory.GetFiles(Path.Combine(folder, "inner")).Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void PropertiesShowTheFileNameFolderSizeDatesAndPixels()
        {
            TestEnvironment.Picture(folder, "a.jpg", 640, 480);
            using (var app = new App(folder))
            {
                app.Select("a.jpg");
                // The Properties entry is found by its text in the list view's context menu and
                // acts on the selected item.
                App.Run(() => app.ListView.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Properties").PerformClick());
                // The dialog is found among the open forms by its "<name> Properties" title. Its
                // single text box holds every field, tab-separated as the Folder check shows.
                var text = App.Run(() => App.All(Application.OpenForms.Cast<Form>().Single(f => f.Text == "a.jpg Properties")).OfType<TextBox>().Single().Text);
                Assert.Contains("Folder:\t" + folder, text);
                Assert.Contains("640 x 480 px", text);
                Assert.Contains("Modified:", text);
                App.Run(() => Application.OpenForms.Cast<Form>().Single(f => f.Text == "a.jpg Properties").Close());
            }
        }

        [Fact]
        public void ExternalToolsAreEditedInTheOptionsAndRunOnTheSelectedAndProcessedFiles()
        {
            // ExternalTools is cleared so exactly one tool exists after Add, which the later
            // Single call relies on. PlaceInSource and DestinationFormat 0 fix where and how the
            // processed file is written for the last part of the test.
            GuiSettings.Default.ExternalTools = null;
            GuiSettings.Default.PlaceInSource = true;
            GuiSettings.Default.DestinationFormat = 0;
            TestEnvironment.Picture(folder, "my photo.jpg");
            var copies = TestEnvironment.NewFolder("copies");
            using (var app = new App(folder))
            {
                // Posted so the click is not waited on while the dialog stays open. The test then
                // polls until the form exists.
                App.Post(() => app.Menu("File", "Options...").PerformClick());
                App.WaitFor(() => Application.OpenForms.OfType<OptionsForm>().Any());
                App.Run(() =>
                {
                    var dialog = Application.OpenForms.OfType<OptionsForm>().Single();
                    dialog.lstPages.SelectedItem = "External tools";
                    App.All(dialog).OfType<Button>().Single(b => b.Text == "Add").PerformClick();
                    // Title, command, arguments and working folder, paired in order with the four
                    // text box names below by Zip.
                    var values = new[] { "Copy", "cp", "$(ImageList) .", copies };
                    foreach (var pair in new[] { "txtTitle", "txtCommand", "txtArguments", "txtDirectory" }.Zip(values, Tuple.Create))
                        App.All(dialog).Single(c => c.Name == pair.Item1).Text = pair.Item2;
                    App.All(dialog).OfType<CheckBox>().Single(c => c.Text == "Run on each processed file").Checked = true;
                    dialog.btnOk.PerformClick();
                });
                App.WaitFor(() => !Application.OpenForms.OfType<OptionsForm>().Any());
                var actions = app.Menu("Actions");
                App.Run(() => actions.ShowDropDown());
                // With nothing selected, the tool's entry in the Actions menu is disabled.
                Assert.False(App.Run(() => actions.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Copy").Enabled));
                App.Run(() => actions.HideDropDown());
                app.Select("my photo.jpg");
                App.Run(() => actions.ShowDropDown());
                // Posted, then waited on until the copy appears in the working folder and no
                // ExternalToolDialog is left open.
                App.Post(() => actions.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Copy").PerformClick());
                App.WaitFor(() => File.Exists(Path.Combine(copies, "my photo.jpg")) && !Application.OpenForms.OfType<ExternalToolDialog>().Any());
                // The tool object held in the settings is changed in place, so the menu entry now
                // runs a command that does not exist.
                var tool = GuiSettings.Default.ExternalTools.Single();
                tool.Command = "no-such-tool";
                App.Run(() => actions.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Copy").PerformClick());
                // A failing command produces exactly one message, and it begins with the tool
                // title.
                Assert.StartsWith("Copy", app.Messages.Shown.Single());
                tool.Command = "cp";
                File.Delete(Path.Combine(copies, "my photo.jpg"));
                // Because "Run on each processed file" was ticked, processing the selection
                // re-creates the deleted copy.
                App.Run(() => app.Menu("Capture", "Process to file").PerformClick());
                App.WaitFor(() => File.Exists(Path.Combine(copies, "my photo.jpg")));
                // The Processing settings button is enabled again only after the run ends, so this
                // waits for processing to finish.
                App.WaitFor(() => app.Button("Processing settings").Enabled);
            }
            // Setting Command on the fetched object changed the stored settings, and it was set
            // back to cp before leaving.
            Assert.Equal("cp", GuiSettings.Default.ExternalTools.Single().Command);
            // Cleared and saved so the tool does not carry over into later tests or runs.
            GuiSettings.Default.ExternalTools = null;
            GuiSettings.Default.Save();
        }
    }
}
