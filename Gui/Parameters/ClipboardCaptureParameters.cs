/*
 * Prepares a clipboard capture from the browser selection. Prepare keeps only selected items that
 * exist as files, so folders drop out, then runs Validate and creates a fresh target from the
 * factory passed to the constructor.
 */
using System.Linq;
using Mars.quariVia.PhotoProcessor.Gui.Browser;
using Mars.quariVia.PhotoProcessor.Gui.Properties;
using Mars.quariVia.Core;
using System.IO;
using GongSolutions.Shell;
using Mars.quariVia.Core.CaptureDestinations;

namespace Mars.quariVia.PhotoProcessor.Gui.Parameters
{
    [ServiceKey(Key = typeof(ClipboardCaptureDestination), Service = typeof(ICaptureParameters))]
    class ClipboardCaptureParameters : CaptureParameters, IService
    {
        private readonly System.Func<ClipboardFileTarget> targetFactory;

        public ClipboardCaptureParameters(System.Func<ClipboardFileTarget> targetFactory)
        {
            this.targetFactory = targetFactory;
        }
        
        public override void Prepare(ImageBrowser browser)
        {
            Files = browser.SelectedItems.Select(e => e.FileSystemPath).Where(File.Exists).ToArray();
            Validate();
            Target = targetFactory();
        }

        protected override void Validate()
        {
            base.Validate();

            // IsValid is decided by the count here: none or one file passes, and two or more show
            // the single-image message and fail.
            if (Files.Length > 1) {
                MessagingService.Exclamation(Resources.SelectExactlyOneImage);
                IsValid = false;
                return;
            }
            IsValid = true;
        }
    }
}
