/*
 * Prepares a TWAIN capture from the browser selection. Only selected items that exist as files are
 * kept, and each call creates a new TwainFileTarget.
 */
using Mars.quariVia.PhotoProcessor.Gui.Browser;
using Mars.quariVia.PhotoProcessor.Gui.Properties;
using System.Linq;
using Mars.quariVia.Core;
using System.IO;
using Mars.quariVia.Core.CaptureDestinations;

namespace Mars.quariVia.PhotoProcessor.Gui.Parameters
{
    [ServiceKey(Key = typeof(TwainCaptureDestination), Service = typeof(ICaptureParameters))]
    internal class TwainCaptureParameters : CaptureParameters, IService
    {
        public override void Prepare(ImageBrowser browser)
        {
            Files = browser.SelectedItems.Select(e => e.FileSystemPath).Where(File.Exists).ToArray();
            Validate();
            Target = new TwainFileTarget();
        }

        protected override void Validate()
        {
            base.Validate();

            // Two or more files show the single-image message and fail; none or one passes,
            // whatever the base check left in IsValid.
            if (Files.Length > 1)
            {
                MessagingService.Exclamation(Resources.SelectExactlyOneImage);
                IsValid = false;
                return;
            }
            IsValid = true;
        }
    }
}
