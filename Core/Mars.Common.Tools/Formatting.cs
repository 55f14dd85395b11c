using System;
using System.Collections;
using System.Drawing;
using System.Linq;

namespace Mars.Common.Tools
{
    /// <summary>
    /// Texts of sizes and lengths for the user.
    /// </summary>
    public static class FormatExtensions
    {
        /// <summary>
        /// A length in bytes as whole kilobytes, rounded up: "1 234 KB".
        /// </summary>
        public static string FmtLengthKB(this long length)
        {
            var kb = (length + 1023) / 1024;
            return kb.ToString("#,0").Replace(",", " ") + " KB";
        }

        /// <summary>
        /// A pixel size as "W x H", with the unit when asked.
        /// </summary>
        public static string Fmt(this Size size, bool withUnits)
        {
            return string.Format("{0} x {1}{2}", size.Width, size.Height, withUnits ? " px" : "");
        }

        public static object[] ToObjectArray(this IEnumerable items)
        {
            return items.Cast<object>().ToArray();
        }
    }

    /// <summary>
    /// Fitting pictures into frames.
    /// </summary>
    public static class ResizingUtils
    {
        /// <summary>
        /// The largest rectangle of the source's proportions that fits the target, centred in it.
        /// </summary>
        public static Rectangle StretchTo(Size source, Size target)
        {
            if (source.Width <= 0 || source.Height <= 0)
                return new Rectangle(Point.Empty, target);
            var scale = Math.Min((double)target.Width / source.Width, (double)target.Height / source.Height);
            var width = Math.Max(1, (int)Math.Round(source.Width * scale));
            var height = Math.Max(1, (int)Math.Round(source.Height * scale));
            return new Rectangle((target.Width - width) / 2, (target.Height - height) / 2, width, height);
        }
    }

    /// <summary>
    /// Marks pictures made in demo mode.
    /// </summary>
    public static class DemoTextExtensions
    {
        /// <summary>
        /// Draws the text diagonally across the picture, large and half transparent; a picture with a
        /// palette (GIF, a grey JPEG) can't be drawn on and is left as it is.
        /// </summary>
        public static void DrawDemoText(this Bitmap bitmap, string text)
        {
            if ((bitmap.PixelFormat & System.Drawing.Imaging.PixelFormat.Indexed) != 0)
                return;
            using (var graphics = Graphics.FromImage(bitmap))
            {
                var diagonal = Math.Sqrt(bitmap.Width * bitmap.Width + bitmap.Height * bitmap.Height);
                var angle = (float)(Math.Atan2(bitmap.Height, bitmap.Width) * 180 / Math.PI);
                using (var font = new Font(FontFamily.GenericSansSerif, 10f, GraphicsUnit.Pixel))
                {
                    var measured = graphics.MeasureString(text, font);
                    var emSize = Math.Max(4f, (float)(10 * diagonal * 0.8 / Math.Max(1, measured.Width)));
                    using (var bigFont = new Font(FontFamily.GenericSansSerif, emSize, FontStyle.Bold, GraphicsUnit.Pixel))
                    using (var brush = new SolidBrush(Color.FromArgb(128, Color.Red)))
                    using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                    {
                        graphics.TranslateTransform(bitmap.Width / 2f, bitmap.Height / 2f);
                        graphics.RotateTransform(-angle);
                        graphics.DrawString(text, bigFont, brush, 0, 0, format);
                    }
                }
            }
        }
    }
}
