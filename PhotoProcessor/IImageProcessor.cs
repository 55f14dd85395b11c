/*
 * Processes an image file and reports the outcome as an ImageProcessorResult.
 */
using ImageProcessorModule;

namespace Mars.quariVia.PhotoProcessor
{
    public interface IImageProcessor
    {
        ImageProcessorResult Process(string fileName);
    }
}
