using System.Windows.Forms;
using GongSolutions.Shell;
using Mars.quariVia.PhotoProcessor.Gui.Properties;

namespace Mars.quariVia.PhotoProcessor.Gui.Browser
{
    /// <summary>Keeps the browser's image list: the folder and picture placeholders, then thumbnails.</summary>
    public class ImageCache
    {
        /// <summary>
        /// These indexes match the order in which Reset adds the placeholders. Changing that order
        /// without changing these makes GetImage point at the wrong picture.
        /// </summary>
        private const int FolderIndex = 0, PictureIndex = 1;
        private readonly ImageList imageList;

        public ImageCache(ImageList imageList)
        {
            this.imageList = imageList;
            Reset();
        }

        /// <summary>The image index to show for the item, and whether a thumbnail must replace it.</summary>
        public (bool needThumbnail, int imageIndex) GetImage(ShellItem item)
        {
            return item.IsFolder ? (false, FolderIndex) : (true, PictureIndex);
        }

        /// <summary>Drops the thumbnails, keeping only the placeholders.</summary>
        public void Reset()
        {
            // Clearing also drops every thumbnail added under an item key, so the folder and
            // picture placeholders must be added back first, in index order.
            imageList.Images.Clear();
            imageList.Images.Add(Resources.Folder);
            imageList.Images.Add(Resources.Picture);
            // Logged through the preview log, which does nothing unless it is enabled in the
            // registry.
            PreviewLog.Instance.Info("Image cache reset: {0}", imageList.ImageSize);
        }
    }
}
