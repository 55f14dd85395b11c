/*
 * Checks the Help menu: the F1 help window and its text, the About message with version and
 * licence state, writing an error report into a configured folder, and the update check against a
 * version file. The error report and update tests set core settings before starting the App and
 * set them back afterwards, because those settings are shared by all tests.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using CoreSettings = Mars.quariVia.Core.Properties.Settings;

namespace Tests
{
    public class HelpTests
    {
        [Fact]
        public void HelpShowsTheShippedTextAndAboutTellsVersionAndLicence()
        {
            using (var app = new App(TestEnvironment.NewFolder()))
            {
                Assert.Equal(Keys.F1, App.Run(() => app.Menu("Help", "Help").ShortcutKeys));
                App.Run(() => app.Menu("Help", "Help").PerformClick());
                // The help window is found by its title among the open forms, and it is closed
                // before About is tried.
                var help = App.Run(() => Application.OpenForms.Cast<Form>().Single(f => f.Text == "ID Photo Processor Help"));
                Assert.Contains("Process to file (F5)", App.Run(() => App.All(help).OfType<TextBox>().Single().Text));
                App.Run(() => help.Close());
                App.Run(() => app.Menu("Help", "About").PerformClick());
                // The About text is read from the messages the App recorded, not from a form. The
                // expected string fixes the product names, the version and the unlicensed demo
                // state.
                Assert.Equal("QuariVia ID Photo Corrector\nQuariVia ID Photo Corrector GUI\nVersion 3.1.5084.1771\n\nLicence: demo mode (no licence)", app.Messages.Shown.Single());
            }
        }

        [Fact]
        public void ErrorReportIsWrittenIntoTheReportFolder()
        {
            var folder = TestEnvironment.NewFolder("reports");
            // The report folder is set before the App starts. An error is logged first so the
            // report has an entry to contain.
            CoreSettings.Default.ErrorReportFolder = folder;
            Mars.Common.Logging.Log.Error("something failed");
            using (var app = new App(TestEnvironment.NewFolder()))
            {
                App.Run(() => app.Menu("Help", "Send error report").PerformClick());
                // Exactly one file must appear in the new folder, and the message names its full
                // path.
                var report = Directory.GetFiles(folder).Single();
                Assert.Equal("The error report was written to " + report, app.Messages.Shown.Single());
                var text = File.ReadAllText(report);
                Assert.Contains("3.1.5084.1771", text);
                // The report names the runtime, so this expectation holds only when running under
                // Mono.
                Assert.Contains("Mono: ", text);
                Assert.Contains("something failed", text);
            }
            CoreSettings.Default.ErrorReportFolder = "";
        }

        [Theory]
        [InlineData("3.1.5084.1771", "ID Photo Processor 3.1.5084.1771 is up to date.")]
        [InlineData("3.2.0.0", "Version 3.2.0.0 is available (this is 3.1.5084.1771).")]
        [InlineData(null, "Could not check for updates at ")]
        public void UpdateCheckComparesTheNewestVersionWithThisOne(string newest, string message)
        {
            var file = Path.Combine(TestEnvironment.NewFolder(), "version.txt");
            // With null no file is written, so the address points to a missing file and the check
            // fails with a message that starts with the given text.
            if (newest != null)
                File.WriteAllText(file, newest + "\n");
            // The up-to-date case uses the relative "version.txt", the same value restored at the
            // end, and expects it to report the running version. The other cases read the file
            // just written.
            CoreSettings.Default.UpdateAddress = newest == "3.1.5084.1771" ? "version.txt" : file;
            using (var app = new App(TestEnvironment.NewFolder()))
            {
                App.Run(() => app.Menu("Help", "Check for updates").PerformClick());
                Assert.StartsWith(message, app.Messages.Shown.Single());
            }
            CoreSettings.Default.UpdateAddress = "version.txt";
        }
    }
}
