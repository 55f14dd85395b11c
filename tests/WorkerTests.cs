/*
 * Runs Worker end to end on generated pictures, using the real ImageProcessing engine behind a
 * small adapter and a file-system stub that also answers overwrite prompts. The tests check the
 * success, face-not-found and canceled counts, the output names and sizes, copies to the
 * unprocessed folder, removal of sources, the FileError event, refusal of an existing file, and
 * how the engine applies compression, size-limit and resolution settings.
 */
using System.IO;
using System.Linq;
using ImageProcessorModule;
using Mars.quariVia.PhotoProcessor;
using Xunit;

namespace Tests
{
    public class WorkerTests
    {
        /// <summary>
        /// Adapter that lets Worker call the static ImageProcessing.Process in default mode.
        /// </summary>
        private class Engine : IImageProcessor
        {
            public ImageProcessorResult Process(string fileName)
            {
                return ImageProcessing.Process(fileName, ImageProcessorMode.Default);
            }
        }

        /// <summary>
        /// One stub serves both roles: deletes really delete, other file operations do nothing, and
        /// overwrite questions return the Overwrite field, which is false unless set.
        /// </summary>
        private class FileSystem : IFileSystemService, ICapturingServiceUI
        {
            public bool Overwrite;

            public void DeleteFile(string path) { File.Delete(path); }

            public void DoFileOperation(string[] files, string target, FileOperation operation) { }

            public bool ShouldOverwriteFile(string filePath) { return Overwrite; }
        }

        /// <summary>
        /// Passing format as null selects ImageFormatConverter.Default; otherwise outputs are
        /// converted to the given extension.
        /// </summary>
        private static Worker NewWorker(string[] files, string destination, string unprocessed = null, bool removeSource = false, string format = ".jpg")
        {
            var fileSystem = new FileSystem();
            var target = new DirectoryFileTarget(destination) { FileSystemService = fileSystem, UI = fileSystem };
            var converter = format == null ? ImageFormatConverter.Default : new ImageFormatConverter(format);
            return new Worker(new Worker.Parameters(files, target, unprocessed, removeSource, false), new Engine(), converter, fileSystem);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ProcessesPhotosIntoFolderAndCopiesFacelessOnes(bool removeSource)
        {
            var source = TestEnvironment.NewFolder();
            var destination = TestEnvironment.NewFolder("out");
            var unprocessed = TestEnvironment.NewFolder("unprocessed");
            // A landscape JPEG, a portrait PNG, and a one-colour picture that the engine reports
            // as having no face.
            var files = new[]
            {
                TestEnvironment.Picture(source, "a.jpg", 640, 480),
                TestEnvironment.Picture(source, "b.png", 300, 600),
                TestEnvironment.Picture(source, "blank.jpg", blank: true),
            };
            var worker = NewWorker(files, destination, unprocessed, removeSource);

            worker.Execute();

            Assert.Equal(2, worker.SuccessCount);
            Assert.Equal(1, worker.FaceNotFoundCount);
            // b.png comes out as b.jpg because the converter was given ".jpg".
            Assert.Equal(new[] { "a.jpg", "b.jpg" }, Directory.GetFiles(destination).Select(Path.GetFileName).OrderBy(n => n));
            // Both outputs are 3:4: 640x480 becomes 360x480 (height kept) and 300x600 becomes
            // 300x400 (width kept).
            Assert.Equal(new System.Drawing.Size(360, 480), TestEnvironment.SizeOf(Path.Combine(destination, "a.jpg")));
            Assert.Equal(new System.Drawing.Size(300, 400), TestEnvironment.SizeOf(Path.Combine(destination, "b.jpg")));
            Assert.True(File.Exists(Path.Combine(unprocessed, "blank.jpg")));
            // Checking both All and Any shows that removal is all or nothing: with removeSource
            // every source is gone, including the one copied to unprocessed.
            Assert.Equal(!removeSource, files.All(File.Exists));
            Assert.Equal(!removeSource, files.Any(File.Exists));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FileThatIsNoPictureRaisesFileErrorWithItsName(bool cancel)
        {
            var source = TestEnvironment.NewFolder();
            var broken = Path.Combine(source, "broken.jpg");
            // A .jpg name with text content, so loading fails and FileError is raised.
            File.WriteAllText(broken, "no");
            var next = TestEnvironment.Picture(source, "next.jpg");
            var destination = TestEnvironment.NewFolder("out");
            var worker = NewWorker(new[] { broken, next }, destination);
            string failed = null;
            // When the handler cancels, the rest of the batch stops: both files count as canceled.
            // Otherwise only the broken one does, and next.jpg still succeeds.
            worker.FileError += (s, e) => { failed = e.FileName; e.Cancel = cancel; };

            worker.Execute();

            Assert.Equal(broken, failed);
            Assert.Equal(!cancel, File.Exists(Path.Combine(destination, "next.jpg")));
            Assert.Equal(cancel ? 0 : 1, worker.SuccessCount);
            Assert.Equal(cancel ? 2 : 1, worker.CanceledCount);
        }

        [Fact]
        public void TargetThatRefusesTheFileCountsItCanceled()
        {
            var source = TestEnvironment.NewFolder();
            var destination = TestEnvironment.NewFolder("out");
            // The stub refuses the overwrite, so this existing file must survive and the new one
            // counts as canceled.
            File.WriteAllText(Path.Combine(destination, "a.jpg"), "kept");
            var worker = NewWorker(new[] { TestEnvironment.Picture(source, "a.jpg") }, destination, format: null);

            worker.Execute();

            Assert.Equal(0, worker.SuccessCount);
            Assert.Equal(1, worker.CanceledCount);
            Assert.Equal("kept", File.ReadAllText(Path.Combine(destination, "a.jpg")));
        }
    
        [Fact]
        public void EngineSavesWithTheJpegQualitySizeLimitAndResolutionSet()
        {
            var settings = Mars.quariVia.Core.Properties.Settings.Default;
            var folder = TestEnvironment.NewFolder();
            // Draws a 900x1200 picture, processes it in place and returns the new file length, so
            // the sizes below reflect each settings change.
            System.Func<string, long> process = name =>
            {
                var file = TestEnvironment.Picture(folder, name, 900, 1200);
                Assert.Equal(ImageProcessorResult.Success, ImageProcessing.Process(file, ImageProcessorMode.Default));
                return new FileInfo(file).Length;
            };
            settings.ImageCompression = 0;
            var best = process("best.jpg");
            // A higher compression value must give a smaller file than 0.
            settings.ImageCompression = 70;
            Assert.True(process("low.jpg") < best);
            settings.ImageCompression = 0;
            settings.LimitImageSize = true;
            settings.ImageSizeLimit = 10;
            settings.SetImageResolution = true;
            settings.ImageResolution = 150;
            // ImageSizeLimit 10 keeps the saved file within 10 * 1024 bytes, and the resolution
            // setting is written as 150 dpi.
            Assert.True(process("limited.jpg") <= 10 * 1024);
            using (var image = System.Drawing.Image.FromFile(Path.Combine(folder, "limited.jpg")))
                Assert.Equal(150, (int)image.HorizontalResolution);
            // Reload discards these unsaved changes on the shared settings object so other tests
            // see the stored values.
            settings.Reload();
        }
    }
}
