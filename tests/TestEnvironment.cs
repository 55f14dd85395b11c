/*
 * Sets up one temporary root per test run, points the XDG config and data variables into it when
 * the test module loads, and hands out fresh folders and generated pictures beneath it. Pictures
 * are drawn pixel by pixel and saved in a format chosen from the file extension.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Declared here so the compiler accepts [ModuleInitializer] on a target framework that lacks
    /// the attribute.
    /// </summary>
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Tests
{
    /// <summary>
    /// Gives the tests their own settings, trash and files, and makes pictures for them.
    /// </summary>
    internal static class TestEnvironment
    {
        /// <summary>
        /// A new GUID per run keeps leftovers from earlier runs out of the way.
        /// </summary>
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "idphoto-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs when the module loads, before any test reads a settings path.
        /// </summary>
        [ModuleInitializer]
        internal static void Initialize()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
        }

        public static string NewFolder(string name = "dir")
        {
            // A random eight-character parent folder lets repeated calls with the same name still
            // get separate, empty folders.
            var folder = Path.Combine(Root, Guid.NewGuid().ToString("N").Substring(0, 8), name);
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A picture with detail (a gradient), or of one colour when blank.
        /// </summary>
        public static string Picture(string folder, string name, int width = 400, int height = 300, bool blank = false)
        {
            var path = Path.Combine(folder, name);
            using (var bitmap = new Bitmap(width, height))
            {
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                        bitmap.SetPixel(x, y, blank ? Color.White : Color.FromArgb(x * 255 / width, y * 255 / height, 128));
                var extension = Path.GetExtension(name).ToLowerInvariant();
                // Only .png and .bmp are special-cased; any other extension is written as JPEG.
                bitmap.Save(path, extension == ".png" ? ImageFormat.Png : extension == ".bmp" ? ImageFormat.Bmp : ImageFormat.Jpeg);
            }
            return path;
        }

        public static Size SizeOf(string path)
        {
            // Reading the bytes into memory first avoids keeping the file open, which
            // Image.FromFile would do.
            using (var image = Image.FromStream(new MemoryStream(File.ReadAllBytes(path))))
                return image.Size;
        }
    }
}
