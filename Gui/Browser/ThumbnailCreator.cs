using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using GongSolutions.Shell;

namespace Mars.quariVia.PhotoProcessor.Gui.Browser
{
    /// <summary>Makes the browser's thumbnails.</summary>
    public static class ThumbnailCreator
    {
        /// <summary>The item's picture scaled to the size; the file is read whole and not kept open.</summary>
        public static Image GetThumbNail(ShellItem item, Size size)
        {
            // The whole file is read into memory so it is not held open. Image.FromStream needs
            // its stream for the life of the image, so the stream stays open until drawing is
            // done.
            using (var stream = new MemoryStream(File.ReadAllBytes(item.FileSystemPath)))
            using (var source = Image.FromStream(stream))
            {
                var result = new Bitmap(size.Width, size.Height);
                using (var graphics = Graphics.FromImage(result))
                {
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    // The picture is stretched to fill the whole size. Callers pass a size that
                    // has already been fitted to keep the aspect ratio.
                    graphics.DrawImage(source, new Rectangle(Point.Empty, size));
                }
                return result;
            }
        }
    }
}
