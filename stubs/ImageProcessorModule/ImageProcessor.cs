// Stand-in for the maker's face-processing engine (ImageProcessorModule), which cannot be had here.
// It crops the picture to a centred 3:4 portrait frame and saves it with the output settings of the
// Files options page; a picture of one colour has no face to find.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using CoreSettings = Mars.quariVia.Core.Properties.Settings;

namespace ImageProcessorModule
{
    public enum ImageProcessorResult
    {
        Success,
        SkinDetectionApplied,
        FaceNotFound,
        Failed,
        Canceled
    }

    /// <summary>
    /// Which processing window the engine uses.
    /// </summary>
    public enum ImageProcessorMode
    {
        Default
    }

    public static class ImageProcessor
    {
        /// <summary>
        /// Nothing to configure: the stand-in reads the settings on each call.
        /// </summary>
        public static void Configure()
        {
        }

        /// <summary>
        /// Crops the picture in place to the ID-photo frame and saves it with the output settings.
        /// </summary>
        public static ImageProcessorResult InstantProcessImage(string fileName, ImageProcessorMode mode, bool instant)
        {
            Bitmap source;
            using (var stream = new MemoryStream(File.ReadAllBytes(fileName)))
            using (var image = Image.FromStream(stream))
                source = new Bitmap(image);
            using (source)
            {
                if (IsOneColour(source))
                    return ImageProcessorResult.FaceNotFound;

                var tags = new ExifTagsContainer();
                tags.LoadTags(fileName);
                var frame = source.Width * 4 > source.Height * 3
                    ? new Rectangle((source.Width - source.Height * 3 / 4) / 2, 0, source.Height * 3 / 4, source.Height)
                    : new Rectangle(0, (source.Height - source.Width * 4 / 3) / 2, source.Width, source.Width * 4 / 3);
                using (var result = source.Clone(frame, PixelFormat.Format24bppRgb))
                    Save(result, fileName, FormatOf(fileName));
                tags.RestoreTags(fileName);
            }
            return ImageProcessorResult.Success;
        }

        private static bool IsOneColour(Bitmap bitmap)
        {
            var first = bitmap.GetPixel(0, 0).ToArgb();
            int stepX = Math.Max(1, bitmap.Width / 64), stepY = Math.Max(1, bitmap.Height / 64);
            for (int y = 0; y < bitmap.Height; y += stepY)
                for (int x = 0; x < bitmap.Width; x += stepX)
                    if (bitmap.GetPixel(x, y).ToArgb() != first)
                        return false;
            return true;
        }

        private static ImageFormat FormatOf(string fileName)
        {
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".png": return ImageFormat.Png;
                case ".bmp": return ImageFormat.Bmp;
                case ".gif": return ImageFormat.Gif;
                case ".tif": case ".tiff": return ImageFormat.Tiff;
                default: return ImageFormat.Jpeg;
            }
        }

        /// <summary>
        /// Saves with the JPEG quality and resolution set; past the size limit, lowers the quality, then the size.
        /// </summary>
        private static void Save(Bitmap bitmap, string fileName, ImageFormat format)
        {
            var settings = CoreSettings.Default;
            if (settings.SetImageResolution)
                bitmap.SetResolution(settings.ImageResolution, settings.ImageResolution);
            var quality = Math.Max(1, Math.Min(100, 100 - settings.ImageCompression));
            var limit = settings.LimitImageSize ? settings.ImageSizeLimit * 1024L : long.MaxValue;
            var image = bitmap;
            for (int attempt = 0; ; attempt++)
            {
                if (format.Equals(ImageFormat.Jpeg))
                {
                    var codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
                    using (var parameters = new EncoderParameters(1))
                    {
                        parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
                        image.Save(fileName, codec, parameters);
                    }
                }
                else
                    image.Save(fileName, format);
                if (new FileInfo(fileName).Length <= limit || attempt > 40 || image.Width < 8)
                    break;
                if (format.Equals(ImageFormat.Jpeg) && quality > 10)
                    quality -= 10;
                else
                {
                    var smaller = new Bitmap(image, image.Width * 9 / 10, image.Height * 9 / 10);
                    smaller.SetResolution(image.HorizontalResolution, image.VerticalResolution);
                    if (image != bitmap)
                        image.Dispose();
                    image = smaller;
                }
            }
            if (image != bitmap)
                image.Dispose();
            if (settings.SetImageResolution && format.Equals(ImageFormat.Jpeg))
                WriteJfifDensity(fileName, settings.ImageResolution);
        }

        /// <summary>
        /// Writes the resolution into the JPEG's JFIF header, which libgdiplus leaves without one.
        /// </summary>
        private static void WriteJfifDensity(string fileName, int dpi)
        {
            var data = File.ReadAllBytes(fileName);
            if (data.Length < 18 || data[3] != 0xE0 || System.Text.Encoding.ASCII.GetString(data, 6, 4) != "JFIF")
                return;
            data[13] = 1;
            data[14] = data[16] = (byte)(dpi >> 8);
            data[15] = data[17] = (byte)dpi;
            File.WriteAllBytes(fileName, data);
        }
    }
}
