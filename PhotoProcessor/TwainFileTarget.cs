/*
 * Passes each processed file path to TwainCaptureDestination.SendToTwain and always reports the
 * file as accepted.
 */
using Mars.quariVia.Core;

namespace Mars.quariVia.PhotoProcessor
{
    public class TwainFileTarget : IFileTarget
    {
        public bool Accept(string filePath, string sourceFile)
        {
            Core.CaptureDestinations.TwainCaptureDestination.SendToTwain(filePath);
            return true;
        }
    }
}
