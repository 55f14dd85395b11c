/*
 * File target that loads the processed image and passes it to the injected
 * ClipboardCaptureDestination, accepting every file.
 */
using System.Drawing;
using Mars.quariVia.Core;
using Mars.quariVia.Core.CaptureDestinations;

namespace Mars.quariVia.PhotoProcessor
{
    [ServiceMetaAttribute(RegisterSelf = true)]
    public class ClipboardFileTarget : IFileTarget
    {
        private readonly ClipboardCaptureDestination clipboard;

        public ClipboardFileTarget(ClipboardCaptureDestination clipboard)
        {
            this.clipboard = clipboard;
        }

        public bool Accept(string filePath, string sourceFile)
        {
            // The image is disposed once it has been sent, which releases the file. Returning true
            // lets Worker count the file and remove the source when RemoveSource is set.
            using (var image = Image.FromFile(filePath))
            {
                clipboard.SendToClipboard(image);
            }
            return true;
        }
    }
}
