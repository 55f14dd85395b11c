/*
 * Checks the application's wiring and shared rules against real objects: the container built by
 * the program, settings saved to disk and read back, folder-first sorting of shell items, and the
 * fit-and-centre arithmetic used for resizing. Each test relies on TestEnvironment having pointed
 * the settings folders at a temporary root before anything runs.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using Autofac;
using GongSolutions.Shell;
using Mars.Common;
using Mars.Common.Options;
using Mars.Common.Tools;
using Mars.quariVia.Core.CaptureDestinations;
using Mars.quariVia.PhotoProcessor;
using Mars.quariVia.PhotoProcessor.Gui;
using Mars.quariVia.PhotoProcessor.Gui.Browser;
using Mars.quariVia.PhotoProcessor.Gui.Parameters;
using Mars.quariVia.PhotoProcessor.Gui.Services;
using Xunit;
using GuiSettings = Mars.quariVia.PhotoProcessor.Gui.Properties.Settings;

namespace Tests
{
    public class RulesTests
    {
        [Fact]
        public void ServicesAreRegisteredByTheirAttributes()
        {
            // The container is built inside App.Run and disposed by the using block, so the
            // resolves below all share one lifetime scope.
            var container = App.Run(() => new Program().BuildContainer());
            using (container)
            {
                // Resolving twice must give the same object, so the capturing service is a single
                // instance, and that same instance also serves as the image processor.
                Assert.Same(container.Resolve<ICapturingService>(), container.Resolve<ICapturingService>());
                Assert.Same(container.Resolve<ICapturingService>(), container.Resolve<IImageProcessor>());
                var target = container.Resolve<OriginalFileTarget>();
                // A fresh OriginalFileTarget on every resolve, with its FileSystemService property
                // filled in by the container.
                Assert.NotSame(target, container.Resolve<OriginalFileTarget>());
                Assert.NotNull(target.FileSystemService);
                // Capture parameters are keyed by destination type, so each destination gets its
                // own parameters class.
                Assert.Equal("FileCaptureParameters", container.ResolveKeyed<ICaptureParameters>(typeof(FileCaptureDestination)).GetType().Name);
                Assert.Equal("ClipboardCaptureParameters", container.ResolveKeyed<ICaptureParameters>(typeof(ClipboardCaptureDestination)).GetType().Name);
                // Names are sorted so the assertion does not depend on registration order.
                Assert.Equal(new[] { "ExternalToolsOptionsPage", "FileOptionsPage", "PhotoProcessorOptionsPage" },
                    App.Run(() => container.Resolve<IOptionPage[]>().Select(p => p.GetType().Name).OrderBy(n => n).ToArray()));
            }
        }

        [Fact]
        public void SettingsProviderKeepsEachModuleInItsOwnFile()
        {
            GuiSettings.Default.ExtensionsFilter = new[] { ".jpg", ".tif" };
            GuiSettings.Default.ThumbnailSize = new Size(48, 48);
            GuiSettings.Default.Save();
            // Clearing the value before Reload makes the check below prove the value came back
            // from the file, not from memory.
            GuiSettings.Default.ExtensionsFilter = null;
            GuiSettings.Default.Reload();

            Assert.Equal(new[] { ".jpg", ".tif" }, GuiSettings.Default.ExtensionsFilter);
            Assert.Equal(new Size(48, 48), GuiSettings.Default.ThumbnailSize);
            // Each module keeps its own file under AppInfo.SettingsFolder, named after the module.
            Assert.Contains(".tif", File.ReadAllText(Path.Combine(AppInfo.SettingsFolder, "PhotoProcessor.settings.xml")));
            // Empty values are saved back so later tests do not inherit these settings.
            GuiSettings.Default.ExtensionsFilter = null;
            GuiSettings.Default.ThumbnailSize = Size.Empty;
            GuiSettings.Default.Save();
        }

        [Fact]
        public void ComparerPutsFoldersFirstThenSortsByName()
        {
            var folder = TestEnvironment.NewFolder();
            // Both folders and files are created in reverse of the expected order, so the result
            // cannot just follow creation order.
            foreach (var name in new[] { "zdir", "Cdir" })
                Directory.CreateDirectory(Path.Combine(folder, name));
            foreach (var name in new[] { "b.jpg", "A.png" })
                File.WriteAllText(Path.Combine(folder, name), "");

            var sorted = new ShellItem(folder).OrderBy(i => i, new ShellItemComparer()).Select(i => i.DisplayName);

            Assert.Equal(new[] { "Cdir", "zdir", "A.png", "b.jpg" }, sorted);
        }

        [Fact]
        public void StretchToFitsAndCentresKeepingProportions()
        {
            // 400x300 into 96x96 scales by 0.24 to 96x72, leaving (96-72)/2 = 12 above; 300x600
            // scales by 0.16 to 48x96, leaving (96-48)/2 = 24 at the left.
            Assert.Equal(new Rectangle(0, 12, 96, 72), ResizingUtils.StretchTo(new Size(400, 300), new Size(96, 96)));
            Assert.Equal(new Rectangle(24, 0, 48, 96), ResizingUtils.StretchTo(new Size(300, 600), new Size(96, 96)));
        }
    }
}
