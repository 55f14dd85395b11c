/*
 * Asks whether the existing file at filePath may be replaced.
 */
namespace Mars.quariVia.PhotoProcessor
{
    public interface ICapturingServiceUI
    {
        bool ShouldOverwriteFile(string filePath);
    }
}
