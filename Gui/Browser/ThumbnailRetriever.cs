/*
 * Builds list-view thumbnails on a background thread. Enqueue adds an item and signals an event.
 * When the queue is empty, the worker calls completed and then waits on that event. For each
 * dequeued item that still needs a thumbnail, it makes an image of the list's size, falling back
 * to a stock picture on failure. The UI update is handed to the caller's invoke delegate. Stop
 * sets the flag, wakes the worker and joins it.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Mars.Common.Logging;
using Mars.Common.Tools;
using Mars.quariVia.PhotoProcessor.Gui.Properties;

namespace Mars.quariVia.PhotoProcessor.Gui.Browser
{
	public class ThumbnailRetriever
	{
		public Size ImageSize { get { return imageList.ImageSize; } }

		private readonly ImageList imageList;
		private readonly Action completed;
		private readonly Action<Action> invoke;
		private bool shouldStop;
		private Thread thread;
		private readonly BlockingCollection<FileViewItem> pendingPreviews = new BlockingCollection<FileViewItem>(new ConcurrentQueue<FileViewItem>());
		private readonly object syncRoot = new object();
		/// <summary>
		/// Auto-reset, so each Set releases a single WaitOne; both Enqueue and Stop set it.
		/// </summary>
		private readonly AutoResetEvent ready = new AutoResetEvent(false);

		public ThumbnailRetriever(ImageList imageList, Action<Action> invoke, Action completed)
		{
			this.completed = completed;
			this.imageList = imageList;
			this.invoke = invoke;
		}

		public void Start()
		{
			shouldStop = false;
			thread = new Thread(InitThumbnails) { IsBackground = true };
			thread.Start();
		}

		public void Stop()
		{
			if (thread == null) return;
			shouldStop = true;
			// Wakes a worker blocked in WaitOne so it rechecks the flag, letting Join return.
			ready.Set();
			thread.Join();
			thread = null;
		}

		public void Enqueue(FileViewItem fileViewItem)
		{
			pendingPreviews.Add(fileViewItem);
			ready.Set();
		}

		public void Clear()
		{
			// Takes the lock the worker uses around TryTake, so the two never remove items at the
			// same moment.
			lock (syncRoot)
				while (pendingPreviews.Count > 0)
					pendingPreviews.Take();
		}

		private void InitThumbnails()
		{
			while (!shouldStop)
			{
				FileViewItem item;
				bool isEmpty;
				lock (syncRoot)
					isEmpty = !pendingPreviews.TryTake(out item);
				if (isEmpty)
				{
					// Runs on the worker thread every time the queue is found empty, before
					// blocking.
					completed();
					ready.WaitOne();
					continue;
				}
				if (!item.NeedThumbnail)
					continue;

				Image image = null;
				try
				{
					// The thumbnail is requested at the fitted size, then drawn onto a canvas of
					// the full list size.
					var stretchRect = ResizingUtils.StretchTo(item.ImageSize, ImageSize);
					using (var thumbnail = ThumbnailCreator.GetThumbNail(item.ShellItem, stretchRect.Size))
						image = StretchImage(thumbnail, stretchRect);
				}
				catch (UnauthorizedAccessException e)
				{
					Log.ErrorFormat("ERROR: cann't get thumbnail for {0} :", item.ShellItem.DisplayName);
					Log.ErrorFormat("\t{0}", e.ToString());
					image = Resources.InaccessiblePicture;
				}
				catch (Exception e)
				{
					Log.ErrorFormat("ERROR: cann't get thumbnail for {0} :", item.ShellItem.DisplayName);
					Log.ErrorFormat("\t{0}", e.ToString());
				}
				if (image == null)
					image = item.ShellItem.IsFolder ? Resources.Folder : Resources.Picture;
				Action action = () =>
				{
					try
					{
						SetItemImage(item, image);
					}
					catch (Exception e)
					{
						Log.ErrorFormat("ERROR: cann't set thumbnail for {0} :", item.ShellItem.DisplayName);
						Log.ErrorFormat("\t{0}", e.ToString());
						SetItemImage(item, Resources.InaccessiblePicture);
					}
					// Once cleared, any later copy of this item in the queue is skipped by the
					// check above.
					item.NeedThumbnail = false;
				};
				invoke(action);
			}
		}

		private Image StretchImage(Image image, Rectangle rect)
		{
			Image result = new Bitmap(ImageSize.Width, ImageSize.Height);
			using (var graph = Graphics.FromImage(result))
				graph.DrawImage(image, rect.Location);
			return result;
		}

		private void SetItemImage(FileViewItem item, Image image)
		{
			imageList.Images.Add(item.ImagePath, image);
			var newIndex = imageList.Images.IndexOfKey(item.ImagePath);
			// Assigns the index only if the key lookup found the added image.
			if (newIndex <= -1 || newIndex >= imageList.Images.Count)
				return;
			item.ListViewItem.ImageIndex = newIndex;
		}
	}
}
