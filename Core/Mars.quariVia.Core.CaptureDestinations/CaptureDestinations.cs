using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Forms;
using Mars.quariVia.Core.Processing;

namespace Mars.quariVia.Core.CaptureDestinations
{
    /// <summary>
    /// Sends pictures to files.
    /// </summary>
    public class FileCaptureDestination : ICaptureDestination
    {
    }

    /// <summary>
    /// Sends a picture to the clipboard.
    /// </summary>
    public class ClipboardCaptureDestination : ICaptureDestination
    {
        /// <summary>
        /// Filled by property autowiring in QuariviaModule; null until then.
        /// </summary>
        public IScheduler UIScheduler { get; set; }

        /// <summary>
        /// Puts a copy of the image on the clipboard, on the user interface's thread.
        /// </summary>
        public void SendToClipboard(Image image)
        {
            // The clipboard gets its own bitmap, so the caller may dispose the image once this
            // returns.
            var copy = new Bitmap(image);
            // The clipboard must be set on the UI thread. Wait blocks the caller until that is
            // done.
            Observable.Start(() => Clipboard.SetImage(copy), UIScheduler).Wait();
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                ShareWithX11(copy);
        }

        /// <summary>
        /// Other X11 programs paste PNG data, which Mono's clipboard does not offer: xclip serves it.
        /// </summary>
        private static void ShareWithX11(Image image)
        {
            // GetTempFileName creates an empty file, which the Save below overwrites with the PNG
            // data.
            var file = Path.GetTempFileName();
            image.Save(file, ImageFormat.Png);
            try
            {
                // The wait is capped at 5000 ms, so a hung xclip can't block the capture for
                // longer.
                using (var xclip = Process.Start(new ProcessStartInfo("xclip", "-selection clipboard -t image/png -i \"" + file + "\"") { UseShellExecute = false }))
                    xclip.WaitForExit(5000);
            }
            catch (Win32Exception)
            {
                // no xclip: Mono's own clipboard only
            }
            finally
            {
                // The temp file is removed on every path, including when xclip couldn't be
                // started.
                File.Delete(file);
            }
        }
    }

    /// <summary>
    /// Sends a picture to the TWAIN client that started the program.
    /// Stand-in for the TWAIN data source: the client names a transfer file on the command line
    /// (--twain FILE) and the processed picture is copied there.
    /// </summary>
    public class TwainCaptureDestination : ICaptureDestination
    {
        /// <summary>
        /// The transfer file named on the command line; null outside TWAIN mode.
        /// </summary>
        public static string TransferFile { get; set; }

        public static void SendToTwain(string file)
        {
            // Overwrites whatever the client left in the transfer file.
            File.Copy(file, TransferFile, true);
        }
    }
}
