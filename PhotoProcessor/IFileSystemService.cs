/*
 * Shared service that deletes files and copies or moves a set of files to a target. Worker deletes
 * files through it.
 */
using Mars.quariVia.Core;

namespace Mars.quariVia.PhotoProcessor
{
    [ServiceMeta(Shared = true)]
    public interface IFileSystemService : IService
    {
        void DeleteFile(string path);

        void DoFileOperation(string[] files, string target, FileOperation operation);
    }

    public enum FileOperation
    {
        Copy, 
        Move
    }
}
