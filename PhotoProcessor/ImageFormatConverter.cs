/*
 * Re-saves an image file in one fixed output format, chosen from a small table of supported
 * formats, and carries its EXIF tags over to the new file. Worker calls Convert on each temp copy
 * that processed successfully. Convert returns the path it came in with when no conversion is
 * needed, and otherwise returns a new path with the target extension after deleting the original.
 * Default holds no target format, so it passes every file through unchanged. The static properties
 * expose the table to callers that list formats or extensions.
 */
using System.Drawing.Imaging;
using System.Linq;
using Mars.Common.Tools;
using ImageProcessorModule;

namespace Mars.quariVia.PhotoProcessor
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;


    public class ImageFormatConverter : IImageFormatConverter
    {
        /// <summary>
        /// Stays null in the Default instance; it is used only when a conversion actually runs.
        /// </summary>
        private readonly ImageFormat imageFormat;
        /// <summary>
        /// Target extension including its dot, such as ".png". An empty string means no conversion.
        /// </summary>
        private readonly string extension;
        /// <summary>
        /// Each entry pairs a GDI+ format with its output extension and any extra source extensions
        /// it accepts; only Jpeg has one, ".jpeg".
        /// </summary>
        private static readonly List<ImageFormatInfo> formats = new List<ImageFormatInfo> {
            new ImageFormatInfo(ImageFormat.Bmp, ".bmp"),
            new ImageFormatInfo(ImageFormat.Gif, ".gif"),
            new ImageFormatInfo(ImageFormat.Jpeg, ".jpg", ".jpeg"),
            new ImageFormatInfo(ImageFormat.Png, ".png"),
            new ImageFormatInfo(ImageFormat.Tiff, ".tif"),
        };

        /// <summary>
        /// Backs Default only. The empty extension makes ShouldLeaveSourceFileIntact return true
        /// for every file.
        /// </summary>
        private ImageFormatConverter()
        {
            this.extension = string.Empty;
        }

        /// <summary>
        /// Finds the format by extension and throws ApplicationException if none matches. For
        /// example, ".jpeg" selects the Jpeg entry, so output files get ".jpg".
        /// </summary>
        public ImageFormatConverter(string extension)
            : this(GetFormatInfo(extension))
        {
        }

        public ImageFormatConverter(ImageFormatInfo format)
        {
            extension = format.Extension;
            imageFormat = format.ImageFormat;
        }

        public static ImageFormatConverter Default = new ImageFormatConverter();

        [System.Diagnostics.DebuggerDisplay("{Extension}")]
        public class ImageFormatInfo
        {
            public string[] SourceExtensions
            { get;
                private set; }

            public ImageFormat ImageFormat { get; private set; }

            public string Extension { get; private set; }

            public ImageFormatInfo(ImageFormat format, string extension, params string[] sourceExtensions)
            {
                Extension = extension;
                ImageFormat = format;
                // The output extension comes first, followed by the aliases, so for Jpeg this is
                // [".jpg", ".jpeg"].
                SourceExtensions = new[] { extension }.Concat(sourceExtensions).ToArray();
            }

            public bool Match(string extension)
            {
                // Exact, case-sensitive comparison, so ".JPG" does not match and the string
                // constructor throws for it.
                return SourceExtensions.Contains(extension);
            }
        }

        public string Convert(string fileName)
        {
            // Returning the same path tells Worker that the temp file is still the one to deliver.
            if (ShouldLeaveSourceFileIntact(fileName))
                return fileName;

            // The tags are read before the source is deleted and are reapplied to the saved file
            // afterwards.
            var tags = new ExifTagsContainer();
            tags.LoadTags(fileName);

            string newFileName;
            using (var image = Image.FromFile(fileName))
            {
                newFileName = GetNewName(fileName);
                image.Save(newFileName, imageFormat);
                // Image.FromFile keeps the source locked until it is disposed, so it has to be
                // disposed before File.Delete on the next line.
                image.Dispose();
                File.Delete(fileName);
            }

            tags.RestoreTags(newFileName);
            return newFileName;
        }

        protected bool ShouldLeaveSourceFileIntact(string fileName)
        {
            bool noConversion = extension == string.Empty;
            // Unlike Match, this check ignores case. For example, "a.JPG" with target ".jpg" is
            // left as it is, but "a.jpeg" is re-saved as ".jpg".
            bool sameExtension = string.Compare(Path.GetExtension(fileName), extension,
                StringComparison.InvariantCultureIgnoreCase) == 0;
            return noConversion ? true : sameExtension;
        }

        private string GetNewName(string fileName)
        {
            return IOUtils.ChangeExtension(fileName, extension);
        }

        private static ImageFormatInfo GetFormatInfo(string extension)
        {
            // Exists and Find use the same predicate, so the first matching entry in the table is
            // the one returned.
            Predicate<ImageFormatInfo> IsMatching = x =>x.Match(extension);
            if (!formats.Exists(IsMatching))
                throw new ApplicationException(string.Format("Image format is not supported: {0}", extension));
            return formats.Find(IsMatching);
        }

        public static ImageFormatInfo[] Infos
        {
            // Returns a copy, so callers cannot change the shared table.
            get { return formats.ToArray(); }
        }

        public static string[] DestExtensions
        {
            // One output extension per format, giving five entries in table order.
            get { return formats.Select(x => x.Extension).ToArray(); }
        }

        public static string[] SourceExtensions
        {
            // Every accepted extension, including the ".jpeg" alias, giving six entries.
            get { return formats.SelectMany(x => x.SourceExtensions).ToArray(); }
        }
    }
}
