/*
 * Runs the capture commands end to end against real picture files. It covers Process to file with
 * cropping and conversion, the overwrite, remove and unprocessed-file settings, the checks that
 * stop a run, cancelling, unreadable files, and the clipboard and TWAIN outputs. The constructor
 * points the shared GUI settings at fresh folders for each test. Process selects items, clicks a
 * Capture menu entry, and blocks until the capturing service reports completion and the buttons
 * are enabled again. Results are checked through files on disk and through the messages the App
 * records.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Autofac;
using Mars.quariVia.PhotoProcessor.Gui.Controls;
using Mars.quariVia.PhotoProcessor.Gui.Services;
using Xunit;
using CoreSettings = Mars.quariVia.Core.Properties.Settings;
using GuiSettings = Mars.quariVia.PhotoProcessor.Gui.Properties.Settings;
using Resources = Mars.quariVia.PhotoProcessor.Gui.Properties.Resources;

namespace Tests
{
    public class ProcessingTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets fresh source, output and
        /// unprocessed folders.
        /// </summary>
        private readonly string source = TestEnvironment.NewFolder("source");
        private readonly string destination = TestEnvironment.NewFolder("out");
        private readonly string unprocessed = TestEnvironment.NewFolder("unprocessed");

        /// <summary>
        /// Resets every setting these tests depend on, since the settings are shared and other
        /// tests change them. Source files are kept, subfolders are walked, results go to the
        /// destination folder, and faceless pictures go to the unprocessed folder. Destination
        /// format 3 yields the .jpg outputs checked below. Resolution and size limits are switched
        /// off, and the exact pixel sizes asserted below are taken with them off.
        /// </summary>
        public ProcessingTests()
        {
            var settings = GuiSettings.Default;
            settings.Path = source;
            settings.Overwrite = 0;
            settings.Remove = false;
            settings.ProcessSubfolders = true;
            settings.PlaceInSource = false;
            settings.Destination = destination;
            settings.DestinationUnprocessed = unprocessed;
            settings.MoveUnprocessed = true;
            settings.DestinationFormat = 3;
            CoreSettings.Default.SetImageResolution = false;
            CoreSettings.Default.LimitImageSize = false;
        }

        /// <summary>
        /// Selects the items, runs the command and waits until the browser and the commands are back.
        /// </summary>
        private static void Process(App app, string command, params string[] names)
        {
            // Subscribes to Completed before clicking, so a run that finishes quickly cannot
            // complete unseen. The notification sets the event the test waits on.
            using (var done = new ManualResetEventSlim())
            using (app.Container.Resolve<ICapturingService>().Completed.Subscribe(_ => done.Set()))
            {
                app.Select(names);
                // The click and the check share one App.Run call. A disabled Processing settings
                // button right after the click means a run has started and its completion is
                // awaited. A check that stops the run leaves the button enabled, and the wait is
                // skipped.
                var started = App.Run(() =>
                {
                    app.Menu("Capture", command).PerformClick();
                    return !app.Button("Processing settings").Enabled;
                });
                if (started)
                    done.Wait(30000);
                App.WaitFor(() => app.Button("Processing settings").Enabled);
            }
        }

        /// <summary>
        /// Fills the success or canceled report text with the file, processed, faceless and
        /// canceled counts, in that order. For example, Report(4, 3, 1, 0) is the success text for
        /// four files, of which three were processed and one was faceless.
        /// </summary>
        private string Report(int files, int processed, int faceless, int canceled, bool success = true)
        {
            return string.Format(success ? Resources.SuccessReport : Resources.CanceledReport, files, processed, faceless, canceled);
        }

        [Fact]
        public void ProcessToFileCropsConvertsAndReportsEachPicture()
        {
            TestEnvironment.Picture(source, "a.jpg", 640, 480);
            TestEnvironment.Picture(source, "b.png", 300, 600);
            TestEnvironment.Picture(source, "blank.jpg", blank: true);
            // The fourth picture lies in a subfolder and is reached only because ProcessSubfolders
            // is on.
            TestEnvironment.Picture(Directory.CreateDirectory(Path.Combine(source, "sub")).FullName, "c.bmp");
            using (var app = new App())
            {
                // Selecting "sub" processes its picture too, giving four files in all.
                Process(app, "Process to file", "a.jpg", "b.png", "blank.jpg", "sub");
                Assert.Equal(Report(4, 3, 1, 0), app.Messages.Shown.Single());
                // The list shows its four entries again, since Remove is off and the faceless
                // picture is copied rather than moved.
                App.WaitFor(() => app.Items.Length == 4);
            }
            // Every output is .jpg, and c.jpg is written directly into the destination rather than
            // into a subfolder.
            Assert.Equal(new[] { "a.jpg", "b.jpg", "c.jpg" }, Directory.GetFiles(destination).Select(Path.GetFileName).OrderBy(n => n));
            // Both results are 3:4. The 640x480 picture becomes 360x480 by keeping its height, and
            // the 300x600 one becomes 300x400 by keeping its width.
            Assert.Equal(new Size(360, 480), TestEnvironment.SizeOf(Path.Combine(destination, "a.jpg")));
            Assert.Equal(new Size(300, 400), TestEnvironment.SizeOf(Path.Combine(destination, "b.jpg")));
            Assert.True(File.Exists(Path.Combine(unprocessed, "blank.jpg")));
            Assert.True(File.Exists(Path.Combine(source, "a.jpg")));
        }

        [Fact]
        public void ResultsCarryTheDemoText()
        {
            // White with forty black stripes, each 10 pixels tall and repeated every 20 pixels, so
            // the picture itself has no colour.
            using (var bitmap = new Bitmap(600, 800))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    graphics.FillRectangles(Brushes.Black, Enumerable.Range(0, 40).Select(i => new Rectangle(0, i * 20, 600, 10)).ToArray());
                }
                bitmap.Save(Path.Combine(source, "a.png"));
            }
            using (var app = new App())
                Process(app, "Process to file", "a.png");
            using (var image = new Bitmap(Path.Combine(destination, "a.jpg")))
                Assert.Contains(Enumerable.Range(0, 600).Select(i => image.GetPixel(i * image.Width / 600, image.Height - 1 - i * image.Height / 600)), c => c.R - c.G > 60);
        }

        [Theory]
        [InlineData(OverwriteFile.Query, false)]
        [InlineData(OverwriteFile.Query, true)]
        [InlineData(OverwriteFile.Replace, true)]
        [InlineData(OverwriteFile.Skip, false)]
        public void ExistingFileFollowsTheOverwriteMode(OverwriteFile mode, bool replaced)
        {
            // The mode is stored as an int. With PlaceInSource on, the output a.jpg collides with
            // the prepared text file.
            GuiSettings.Default.Overwrite = (int)mode;
            GuiSettings.Default.PlaceInSource = true;
            TestEnvironment.Picture(source, "a.png");
            File.WriteAllText(Path.Combine(source, "a.jpg"), "old");
            using (var app = new App())
            {
                // The recorded reply matters only for Query, which must ask exactly once and name
                // the target path; the other modes must not ask at all.
                app.Messages.Answer = replaced;
                Process(app, "Process to file", "a.png");
                Assert.Equal(mode == OverwriteFile.Query ? 1 : 0, app.Messages.Shown.Count(m => m == string.Format(Resources.ConfirmFileOverwrite, Path.Combine(source, "a.jpg"))));
            }
            // The first two bytes tell a written image from the "old" text, so they match only if
            // the target was replaced.
            Assert.Equal(replaced, File.ReadAllBytes(Path.Combine(source, "a.jpg")).Take(2).SequenceEqual(new byte[] { 0xFF, 0xD8 }));
            // The source a.png survives in every mode, since Remove is off.
            Assert.True(File.Exists(Path.Combine(source, "a.png")));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RemovedSourceGoesToTheTrashOnlyWhenAsked(bool toRecycle)
        {
            GuiSettings.Default.Remove = true;
            GuiSettings.Default.RemoveToRecycle = toRecycle;
            TestEnvironment.Picture(source, "removed.jpg");
            using (var app = new App())
                Process(app, "Process to file", "removed.jpg");
            // A recycled file lands in the trash under XDG_DATA_HOME, in Trash/files. The variable
            // must be set, because Path.Combine throws on null. The wildcard also matches a name
            // the trash changed.
            var trash = Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "Trash", "files");
            Assert.False(File.Exists(Path.Combine(source, "removed.jpg")));
            Assert.Equal(toRecycle, Directory.Exists(trash) && Directory.GetFiles(trash, "removed*.jpg").Any());
            // The trash folder is deleted so later runs start without the file.
            if (toRecycle)
                Directory.Delete(trash, true);
        }

        [Fact]
        public void FacelessPictureIsCopiedOnlyWhileMoveUnprocessedAndADeclinedOverwriteKeepsBoth()
        {
            TestEnvironment.Picture(source, "blank.jpg", blank: true);
            // A file of the same name already waits in the unprocessed folder, so copying the
            // faceless picture leads to an overwrite question.
            File.WriteAllText(Path.Combine(unprocessed, "blank.jpg"), "old");
            using (var app = new App())
            {
                app.Messages.Answer = false;
                Process(app, "Process to file", "blank.jpg");
                // Declining leaves the old text in place, and the source copy is still in the
                // source folder.
                Assert.Equal("old", File.ReadAllText(Path.Combine(unprocessed, "blank.jpg")));
                File.Delete(Path.Combine(unprocessed, "blank.jpg"));
                // With MoveUnprocessed off, the faceless picture is copied nowhere, and no
                // processing error is reported for it.
                GuiSettings.Default.MoveUnprocessed = false;
                Process(app, "Process to file", "blank.jpg");
                Assert.Empty(Directory.GetFiles(unprocessed));
                Assert.DoesNotContain(app.Messages.Shown, m => m.Contains(Resources.ProcessingError));
            }
        }

        [Theory]
        [InlineData("DestinationNotFound")]
        [InlineData("UnprocessedDestinationNotFound")]
        [InlineData("NothingToProcess")]
        public void ChecksStopTheRunWithTheirMessage(string message)
        {
            // The picture is always present, and each case breaks one condition: a missing
            // destination, a missing unprocessed folder, or a selection holding only an empty
            // folder.
            TestEnvironment.Picture(source, "a.jpg");
            if (message == "DestinationNotFound")
                GuiSettings.Default.Destination = Path.Combine(destination, "missing");
            if (message == "UnprocessedDestinationNotFound")
                GuiSettings.Default.DestinationUnprocessed = Path.Combine(unprocessed, "missing");
            Directory.CreateDirectory(Path.Combine(source, "empty"));
            using (var app = new App())
            {
                Process(app, "Process to file", message == "NothingToProcess" ? "empty" : "a.jpg");
                // The expected text is the resource property named by the case, read by
                // reflection, and it must be the only message shown.
                Assert.Equal(typeof(Resources).GetProperty(message).GetValue(null), app.Messages.Shown.Single());
            }
            // None of the stopped runs writes any output.
            Assert.Empty(Directory.GetFiles(destination));
        }

        [Fact]
        public void CancelAsksOnceAndCountsTheRestCanceled()
        {
            // Twelve 1200x900 pictures give the run enough work to be cancelled partway through.
            var names = Enumerable.Range(0, 12).Select(i => TestEnvironment.Picture(source, "p" + i + ".jpg", 1200, 900)).Select(Path.GetFileName).ToArray();
            using (var app = new App())
            {
                Process(app, "Process to file", "p0.jpg");
                Process(app, "Process to file", "p1.jpg");
                // After two single runs, their messages and outputs are cleared, so the counts
                // below cover only the cancelled run.
                app.Messages.Shown.Clear();
                app.Messages.Answer = false;
                Array.ForEach(Directory.GetFiles(destination), File.Delete);
                // Clicks the private btnCancel of whichever ProgressForm is visible.
                Action cancel = () => App.Run(() => App.Field<Button>(Application.OpenForms.OfType<ProgressForm>().Single(f => f.Visible), "btnCancel").PerformClick());
                using (var done = new ManualResetEventSlim())
                using (app.Container.Resolve<ICapturingService>().Completed.Subscribe(_ => done.Set()))
                {
                    app.Select(names);
                    // The button is clicked directly instead of through Process, because the test
                    // must act while the run is still going.
                    App.Run(() => app.Button("Process to file").PerformClick());
                    App.WaitFor(() => Application.OpenForms.OfType<ProgressForm>().Any(f => f.Visible));
                    // The first cancel is declined because Answer is false: one confirmation is
                    // shown and the run goes on. The second cancel, with Answer true, stops it.
                    cancel();
                    Assert.Single(app.Messages.Shown);
                    app.Messages.Answer = true;
                    cancel();
                    done.Wait(30000);
                }
                // The confirmation is asked once per click, so two times in all.
                Assert.Equal(2, app.Messages.Shown.Count(m => m == Resources.ConfirmCancel));
                var processed = Directory.GetFiles(destination).Length;
                // How many pictures finish before the stop depends on timing, so any count from 0
                // to 11 is accepted. The canceled report must still add up to 12.
                Assert.InRange(processed, 0, 11);
                Assert.Equal(Report(12, processed, 0, 12 - processed, false), app.Messages.Shown.Last());
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void FileThatIsNoPictureShowsTheErrorDialog(bool goOn)
        {
            // A .jpg holding text, selected ahead of a valid picture.
            File.WriteAllText(Path.Combine(source, "broken.jpg"), "no");
            TestEnvironment.Picture(source, "next.jpg");
            using (var app = new App())
            {
                // The reply to the error dialog decides whether processing goes on to next.jpg.
                app.Messages.Answer = goOn;
                Process(app, "Process to file", "broken.jpg", "next.jpg");
                // The first message names the broken file by its full path.
                Assert.StartsWith(string.Format(Resources.FileProcessingError, Path.Combine(source, "broken.jpg")), app.Messages.Shown[0]);
            }
            Assert.Equal(goOn, File.Exists(Path.Combine(destination, "next.jpg")));
        }

        [Fact]
        public void ClipboardAndTwainTakeExactlyOneProcessedPicture()
        {
            TestEnvironment.Picture(source, "a.jpg", 640, 480);
            TestEnvironment.Picture(source, "b.jpg");
            var transfer = Path.Combine(destination, "transfer.jpg");
            // The --twain argument with a path turns on Process to TWAIN and names the file it
            // writes.
            using (var app = new App(args: new[] { "--twain", transfer }))
            {
                // Two selected pictures are refused with the select-exactly-one message and
                // nothing else.
                Process(app, "Process to clipboard", "a.jpg", "b.jpg");
                Assert.Equal(new[] { Resources.SelectExactlyOneImage }, app.Messages.Shown);
                Process(app, "Process to clipboard", "a.jpg");
                // The clipboard is read back as PNG through xclip, so the test needs xclip and an
                // X display. Up to 10,000,000 bytes of its output are read.
                var paste = new System.Diagnostics.ProcessStartInfo("xclip", "-selection clipboard -o -t image/png") { UseShellExecute = false, RedirectStandardOutput = true };
                using (var xclip = System.Diagnostics.Process.Start(paste))
                using (var image = Image.FromStream(new MemoryStream(new BinaryReader(xclip.StandardOutput.BaseStream).ReadBytes(10000000))))
                    Assert.Equal(new Size(360, 480), image.Size);
                Process(app, "Process to TWAIN", "a.jpg");
                // The TWAIN transfer file gets the same 360x480 crop of the 640x480 picture.
                Assert.Equal(new Size(360, 480), TestEnvironment.SizeOf(transfer));
            }
        }
    }
}
