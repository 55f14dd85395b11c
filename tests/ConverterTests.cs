/*
 * Checks the image format converter and the path helpers from outside: which extensions it accepts
 * and writes, that the default converter returns a file untouched, that converting a JPEG keeps an
 * EXIF Make value and replaces the old file, and how the path helpers join folders and swap
 * extensions. Pictures come from TestEnvironment in fresh folders. The EXIF case builds its
 * segment by hand and splices it into the file before converting.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Mars.Common.Tools;
using Mars.quariVia.PhotoProcessor;
using Xunit;

namespace Tests
{
    public class ConverterTests
    {
        [Fact]
        public void FormatTableMapsSourceExtensionsToDestinations()
        {
            Assert.Equal(new[] { ".bmp", ".gif", ".jpg", ".png", ".tif" }, ImageFormatConverter.DestExtensions);
            Assert.Equal(new[] { ".bmp", ".gif", ".jpg", ".jpeg", ".png", ".tif" }, ImageFormatConverter.SourceExtensions);
            // A .jpeg target is accepted, yet the written file ends in .jpg, matching the
            // destination list above that has no .jpeg. The sample is a PNG, so a real conversion
            // takes place.
            Assert.Equal(".jpg", Path.GetExtension(new ImageFormatConverter(".jpeg").Convert(TestEnvironment.Picture(TestEnvironment.NewFolder(), "a.png"))));
            // An extension outside both lists is rejected by the constructor itself.
            Assert.Throws<ApplicationException>(() => new ImageFormatConverter(".psd"));
        }

        [Fact]
        public void AsIsLeavesTheFileAlone()
        {
            var file = TestEnvironment.Picture(TestEnvironment.NewFolder(), "b.png");
            var bytes = File.ReadAllBytes(file);

            // The default converter returns the same path and leaves every byte as it was.
            Assert.Equal(file, ImageFormatConverter.Default.Convert(file));
            Assert.Equal(bytes, File.ReadAllBytes(file));
        }

        [Fact]
        public void ConversionKeepsExifItems()
        {
            var file = TestEnvironment.Picture(TestEnvironment.NewFolder(), "c.jpeg");
            var data = File.ReadAllBytes(file);
            var exif = ExifSegment("Test Camera Maker");
            // The segment goes right after the first two bytes, the JPEG start marker, so it sits
            // ahead of all other segments.
            File.WriteAllBytes(file, data.Take(2).Concat(exif).Concat(data.Skip(2)).ToArray());

            var converted = new ImageFormatConverter(".jpg").Convert(file);

            Assert.Equal(Path.ChangeExtension(file, ".jpg"), converted);
            // Conversion renames rather than copies: the .jpeg source is gone once the .jpg
            // exists.
            Assert.False(File.Exists(file));
            Assert.Contains("Test Camera Maker", Encoding.ASCII.GetString(File.ReadAllBytes(converted)));
            Assert.Equal(400, TestEnvironment.SizeOf(converted).Width);
        }

        [Fact]
        public void IOUtilsCombinesPathsAndChangesExtensions()
        {
            Assert.Equal(Path.Combine("dir", "a.jpg"), IOUtils.CombinePath("dir", "a.jpg"));
            Assert.Equal("a.jpg", IOUtils.CombinePath("", "a.jpg"));
            Assert.Equal(Path.Combine("dir", "a.png"), IOUtils.ChangeExtension(Path.Combine("dir", "a.jpg"), ".png"));
            Assert.Equal("a.b.tif", IOUtils.ChangeExtension("a.b.jpeg", "tif"));
        }

        /// <summary>
        /// An APP1 EXIF segment holding one tag, Make (0x010F).
        /// </summary>
        private static byte[] ExifSegment(string make)
        {
            var value = Encoding.ASCII.GetBytes(make + "\0");
            var tiff = new byte[] { 0x49, 0x49, 0x2A, 0, 8, 0, 0, 0, 1, 0, 0x0F, 0x01, 2, 0, (byte)value.Length, 0, 0, 0, 26, 0, 0, 0, 0, 0, 0, 0 }
                .Concat(value).ToArray();
            var body = Encoding.ASCII.GetBytes("Exif\0\0").Concat(tiff).ToArray();
            // The two-byte big-endian length counts itself plus the body, but not the marker. For
            // "Test Camera Maker" the body is 6 + 26 + 18 = 50 bytes, so the length is 52, written
            // as 0x00 0x34.
            return new byte[] { 0xFF, 0xE1, (byte)((body.Length + 2) >> 8), (byte)(body.Length + 2) }.Concat(body).ToArray();
        }
    }
}
