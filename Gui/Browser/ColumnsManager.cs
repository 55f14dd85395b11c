/*
 * Sets up the five details-view columns and fills each item's cells to match: the Name column
 * shows the item's own text, and the four sub-items from InitColumnsValues fill Size, Type,
 * Modified and Dimensions in that order.
 */
using System.IO;
using System.Windows.Forms;
using Mars.Common.Tools;

namespace Mars.quariVia.PhotoProcessor.Gui.Browser
{
    /// <summary>The columns of the browser's details view.</summary>
    public static class ColumnsManager
    {
        public static void AddColumns(ListView listView)
        {
            // This order must match the sub-item order in InitColumnsValues, or values land under
            // the wrong header.
            listView.Columns.Add("Name", 200);
            listView.Columns.Add("Size", 80, HorizontalAlignment.Right);
            listView.Columns.Add("Type", 80);
            listView.Columns.Add("Modified", 120);
            listView.Columns.Add("Dimensions", 90);
        }

        /// <summary>Fills the item's sub-items for the columns after the name.</summary>
        public static void InitColumnsValues(FileViewItem item)
        {
            var path = item.ShellItem.FileSystemPath;
            var folder = item.ShellItem.IsFolder;
            var file = new FileInfo(path);
            var ext = Path.GetExtension(path).TrimStart('.').ToUpperInvariant();
            // Folders get a blank size, the type "Folder" and the directory's write time; reading
            // item.ImageSize here triggers the header read for pictures.
            item.ListViewItem.SubItems.AddRange(new[]
            {
                folder || !file.Exists ? "" : file.Length.FmtLengthKB(),
                folder ? "Folder" : ext,
                (folder ? Directory.GetLastWriteTime(path) : file.LastWriteTime).ToString("g"),
                item.ImageSize.IsEmpty ? "" : item.ImageSize.Fmt(false)
            });
        }
    }
}
