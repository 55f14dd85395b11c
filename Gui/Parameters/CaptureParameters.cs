/*
 * Base for capture parameter sets. A derived class fills Files and Target in Prepare from the
 * image browser, and then Validate checks the stored settings and the file list and sets IsValid.
 * MessagingService must be assigned before Validate runs, because each failing check reports
 * through it.
 */
using System.IO;
using System.Linq;
using Mars.quariVia.Core;
using Mars.quariVia.Core.Services;
using Mars.quariVia.PhotoProcessor.Gui.Properties;

namespace Mars.quariVia.PhotoProcessor.Gui.Parameters
{
    public abstract class CaptureParameters: ICaptureParameters
    {
        public IMessagingService MessagingService { get; set; }
        public bool IsValid { get; protected set; }
        public string[] Files { get; protected set; }
        public IFileTarget Target { get; protected set; }

        public abstract void Prepare(Browser.ImageBrowser browser);

        protected virtual void Validate()
        {
            var settings = Settings.Default;

            // The checks run in order and stop at the first failure, so the user sees only one
            // message and IsValid keeps its earlier value. The destination folder is checked only
            // when output is not placed in the source folder.
            if (!settings.PlaceInSource && !Directory.Exists(settings.Destination))
            {
                MessagingService.Exclamation(Resources.DestinationNotFound);
                return;
            }
            if (settings.MoveUnprocessed && !Directory.Exists(settings.DestinationUnprocessed))
            {
                MessagingService.Exclamation(Resources.UnprocessedDestinationNotFound);
                return;
            }
            if (!Files.Any())
            {
                MessagingService.Info(Resources.NothingToProcess);
                return;
            }
            IsValid = true;
        }
    }
}
