/*
 * Receives preview-cache events (icons, images, cached or rejected thumbnails) plus formatted
 * warnings and info messages, and writes what it has gathered to a file on Export.
 */
using System.Drawing;
namespace Mars.quariVia.PhotoProcessor.Gui.Browser
{
	public interface IPreviewLog
	{
		void IconAddedToCache(string key, int index, Icon icon);
		void ImageAddedToCache(string key, int index, Image image);
		void ThumbnailCached(string key, int index, Image image);
		void ThumbnailRejected(string key, int index, Image image, int rejectedIndex);
		void Warning(string format, params object[] args);
		void Info(string format, params object[] args);
		void Export(string fileName);
	}
}
