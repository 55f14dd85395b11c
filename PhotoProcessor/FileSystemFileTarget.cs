/*
 * File targets that move the converted file into a folder on disk, with the exact path chosen by a
 * subclass. If a file already exists there, the UI is asked first. DirectoryFileTarget sends every
 * file to one fixed folder. FileSystemService and UI are set as properties and must be assigned
 * before Accept meets an existing file.
 */
using Mars.quariVia.Core;

using IOUtils = Mars.Common.Tools.IOUtils;

namespace Mars.quariVia.PhotoProcessor
{
    using System.IO;

    public abstract class FileSystemFileTarget : IFileTarget
    {
        public IFileSystemService FileSystemService { get; set; }

        public ICapturingServiceUI UI { get; set; }

        public bool Accept(string filePath, string sourceFile)
        {
            var destFile = GetTargetPath(filePath, sourceFile);
            // If the user declines, Accept returns false. Worker then deletes the temp file,
            // counts the file as canceled and moves the source to the unprocessed folder.
            if (File.Exists(destFile))
            {
                if (!UI.ShouldOverwriteFile(destFile))
                    return false;
                FileSystemService.DeleteFile(destFile);
            }

            // The existing file was deleted just above, so the move does not collide with it.
            File.Move(filePath, destFile);

            return true;
        }

        protected abstract string GetTargetPath(string fileName, string sourceFile);
    }

    [ServiceMetaAttribute(RegisterSelf = true)]
    public class DirectoryFileTarget : FileSystemFileTarget
    {
        private readonly string destination;

        public DirectoryFileTarget(string destination)
        {
            this.destination = destination;
        }

        protected override string GetTargetPath(string fileName, string sourceFile)
        {
            // Only the converted file's own name is kept, so its new extension carries over into
            // the destination folder.
            return IOUtils.CombinePath(destination, Path.GetFileName(fileName));
        }
    }
}
