using System;
using System.Drawing;
using System.Windows.Forms;
using GongSolutions.Shell;

namespace Mars.quariVia.PhotoProcessor.Gui.Browser
{
    /// <summary>A browser of the file system.</summary>
    public interface IFileBrowser
    {
        string Path { get; set; }
        ShellItem[] SelectedItems { get; }
    }

    /// <summary>Files dropped on a folder to be copied or moved there.</summary>
    public class FileOperationEventArgs : EventArgs
    {
        public FileOperationEventArgs(string[] files, string target, DragDropEffects operation)
        {
            Files = files;
            Target = target;
            Operation = operation;
        }

        public string[] Files { get; }
        public string Target { get; }
        public DragDropEffects Operation { get; }
    }

    /// <summary>The browser's thumbnail sizes.</summary>
    public static class ThumbnailSize
    {
        public static readonly Size Small = new Size(48, 48), Medium = new Size(96, 96), Large = new Size(160, 160);
    }

    /// <summary>Orders folders first, then by name, ignoring case.</summary>
    public class ShellItemComparer : System.Collections.Generic.IComparer<ShellItem>
    {
        public int Compare(ShellItem x, ShellItem y)
        {
            // Reversed on purpose so folders come first: with x a folder and y a file,
            // false.CompareTo(true) is -1 and x sorts first.
            var folders = y.IsFolder.CompareTo(x.IsFolder);
            // Items of the same kind sort by display name in the current culture, ignoring case.
            return folders != 0 ? folders : string.Compare(x.DisplayName, y.DisplayName, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
