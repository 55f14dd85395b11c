namespace Mars.quariVia.PhotoProcessor
{
    using Core;


    /// <summary>
    /// A target may move the file, e.g. FileSystemFileTarget does, so filePath may no longer exist
    /// for later targets.
    /// </summary>
    public interface IFileTarget : IService
    {
        /// <param name="filePath">Converted file path.</param>
        /// <param name="sourceFile">Original file path.</param>
        /// <returns>If file should not be processed futher return false</returns>
        bool Accept(string filePath, string sourceFile);
    }
}
