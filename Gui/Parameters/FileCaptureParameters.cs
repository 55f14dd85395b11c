/*
 * Prepares a file capture: Prepare gathers files through SelectedFiles.Collect, which expands
 * selected folders, runs the base Validate, then picks the target from the PlaceInSource and
 * Destination settings that FileOptionsPage saves.
 */
using Mars.quariVia.PhotoProcessor.Gui.Browser;
using Mars.quariVia.Core;
using Mars.quariVia.PhotoProcessor.Gui.Properties;
using Mars.quariVia.Core.CaptureDestinations;

namespace Mars.quariVia.PhotoProcessor.Gui.Parameters
{
    [ServiceKey(Key = typeof(FileCaptureDestination), Service = typeof(ICaptureParameters))]
    internal class FileCaptureParameters : CaptureParameters, IService
    {
        public System.Func<OriginalFileTarget> OriginalFileTargetFactory { get; set; }
        public System.Func<string, DirectoryFileTarget> DirectoryFileTargetFactory { get; set; }

        public override void Prepare(ImageBrowser browser)
        {
            Files = SelectedFiles.Collect(browser);
            Validate();

            // With PlaceInSource set, output goes through OriginalFileTarget; otherwise a
            // DirectoryFileTarget is built for the Destination folder.
            Target = Settings.Default.PlaceInSource
                         ? (IFileTarget) OriginalFileTargetFactory()
                         : DirectoryFileTargetFactory(Settings.Default.Destination);
        }
    }
}
