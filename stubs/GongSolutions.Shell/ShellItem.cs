// Stand-in for GongSolutions.Shell's ShellItem (a Windows shell namespace item): here a file system path, shown as its file URI.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GongSolutions.Shell
{
    /// <summary>A file or folder; enumerates a folder's visible children.</summary>
    public class ShellItem : IEnumerable<ShellItem>
    {
        private bool? isFolder;

        /// <summary>The item at the path or file URI; "" is the user's home folder.</summary>
        public ShellItem(string path)
        {
            if (path != null && path.StartsWith(Uri.UriSchemeFile + ":")) path = new Uri(path).LocalPath;
            var full = Path.GetFullPath(string.IsNullOrEmpty(path) ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : path);
            FileSystemPath = full == Path.GetPathRoot(full) ? full : full.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        public string FileSystemPath { get; }
        public bool IsFolder => isFolder ?? (isFolder = Directory.Exists(FileSystemPath)).Value;
        public bool IsFileSystem => Directory.Exists(FileSystemPath) || File.Exists(FileSystemPath);
        public ShellItem Parent => Path.GetDirectoryName(FileSystemPath) is string p ? new ShellItem(p) : null;
        public string DisplayName => Path.GetFileName(FileSystemPath) is string n && n != "" ? n : FileSystemPath;

        public IEnumerator<ShellItem> GetEnumerator()
        {
            string[] entries;
            try { entries = Directory.GetFileSystemEntries(FileSystemPath); }
            catch (Exception) { entries = new string[0]; }
            return entries.Where(e => !Path.GetFileName(e).StartsWith(".")).Select(e => new ShellItem(e)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        /// <summary>The item's absolute file URI.</summary>
        public override string ToString() => Uri.UriSchemeFile + "://" + string.Join("/", FileSystemPath.Split('/').Select(Uri.EscapeDataString));
        public override bool Equals(object obj) => obj is ShellItem s && s.FileSystemPath == FileSystemPath;
        public override int GetHashCode() => FileSystemPath.GetHashCode();
    }
}
