/*
 * Gives path joining and extension helpers plus file operations. MoveToRecycleBin follows the
 * Trash folder layout: it picks a free name, writes the .trashinfo record first, then moves the
 * item into files. The copy and move helpers place each source under the target folder by its last
 * name segment. Copy recurses through folders, renames a copy that would land on its own source,
 * and skips the destination when a folder is copied into itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Mars.Common.Tools
{
    /// <summary>
    /// File system helpers.
    /// </summary>
    public static class IOUtils
    {
        /// <summary>
        /// Joins a folder and a name; an empty folder gives the name alone.
        /// </summary>
        public static string CombinePath(string path, string name)
        {
            // A null folder also gives the name unchanged.
            return string.IsNullOrEmpty(path) ? name : Path.Combine(path, name);
        }

        /// <summary>
        /// Gives the path with another extension; an extension without its dot gets one.
        /// </summary>
        public static string ChangeExtension(string path, string extension)
        {
            // "txt" becomes ".txt"; null or an empty extension is passed on as it is.
            if (!string.IsNullOrEmpty(extension) && !extension.StartsWith("."))
                extension = "." + extension;
            return Path.ChangeExtension(path, extension);
        }

        /// <summary>
        /// Moves a file or folder into the desktop's trash (the freedesktop.org Trash folder).
        /// </summary>
        public static void MoveToRecycleBin(string path)
        {
            // When this variable is unset, the home folder's .local/share is used.
            var dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            if (string.IsNullOrEmpty(dataHome))
                dataHome = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".local", "share");
            var trash = Path.Combine(dataHome, "Trash");
            // Both subfolders are created when missing, so the first trash on a machine works.
            Directory.CreateDirectory(Path.Combine(trash, "files"));
            Directory.CreateDirectory(Path.Combine(trash, "info"));

            var fullPath = Path.GetFullPath(path);
            var name = Path.GetFileName(fullPath);
            var target = name;
            // "a.txt" is tried first, then "a.2.txt", "a.3.txt", and so on, until neither a
            // trashed item nor an info record has the name.
            for (int i = 2; File.Exists(Path.Combine(trash, "files", target)) || Directory.Exists(Path.Combine(trash, "files", target))
                || File.Exists(Path.Combine(trash, "info", target + ".trashinfo")); i++)
                target = Path.GetFileNameWithoutExtension(name) + "." + i + Path.GetExtension(name);

            // The record keeps the original full path and the local time of deletion, so the item
            // can be put back.
            File.WriteAllText(Path.Combine(trash, "info", target + ".trashinfo"),
                "[Trash Info]\nPath=" + Uri.EscapeUriString(fullPath) + "\nDeletionDate=" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "\n");
            // Folders and files need different move calls.
            if (Directory.Exists(fullPath))
                Directory.Move(fullPath, Path.Combine(trash, "files", target));
            else
                File.Move(fullPath, Path.Combine(trash, "files", target));
        }

        /// <summary>
        /// Copies files and folders into the target folder.
        /// </summary>
        public static void ShellFileOperationCopy(IEnumerable<string> files, string target)
        {
            // Trimming the trailing separator makes "photos/" give the name "photos" rather than
            // an empty one.
            foreach (var file in files)
                Copy(file, Path.Combine(target, Path.GetFileName(file.TrimEnd(Path.DirectorySeparatorChar))));
        }

        /// <summary>
        /// Moves files and folders into the target folder.
        /// </summary>
        public static void ShellFileOperationMove(IEnumerable<string> files, string target)
        {
            foreach (var file in files)
            {
                var dest = Path.Combine(target, Path.GetFileName(file.TrimEnd(Path.DirectorySeparatorChar)));
                // A file already in the target folder is skipped, since moving it onto itself
                // would fail.
                if (string.Equals(Path.GetFullPath(file), Path.GetFullPath(dest)))
                    continue;
                if (Directory.Exists(file))
                    Directory.Move(file, dest);
                else
                    File.Move(file, dest);
            }
        }

        private static void Copy(string source, string dest)
        {
            // Copying "x.txt" into its own folder writes "x - Copy.txt".
            if (string.Equals(Path.GetFullPath(source), Path.GetFullPath(dest)))
                dest = Path.Combine(Path.GetDirectoryName(dest), Path.GetFileNameWithoutExtension(dest) + " - Copy" + Path.GetExtension(dest));
            if (!Directory.Exists(source))
            {
                // An existing file at the destination is overwritten.
                File.Copy(source, dest, true);
                return;
            }
            Directory.CreateDirectory(dest);
            // When a folder is copied into itself, the new folder appears among the entries;
            // skipping it keeps the recursion from copying the copy.
            foreach (var entry in Directory.GetFileSystemEntries(source).Where(e => !Path.GetFullPath(e).Equals(Path.GetFullPath(dest))))
                Copy(entry, Path.Combine(dest, Path.GetFileName(entry)));
        }
    }
}
