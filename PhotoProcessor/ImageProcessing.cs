/*
 * Static entry point to ImageProcessor. Process runs InstantProcessImage on a file in the given
 * mode, and Configure forwards to ImageProcessor.Configure.
 */
namespace Mars.quariVia.PhotoProcessor
{
    using ImageProcessorModule;


    public static class ImageProcessing
    {
        public static ImageProcessorResult Process(string fileName, ImageProcessorMode mode)
        {
            return ImageProcessor.InstantProcessImage(fileName, mode, true);
        }

        public static void Configure()
        {
            ImageProcessor.Configure();
        }
    }
}
