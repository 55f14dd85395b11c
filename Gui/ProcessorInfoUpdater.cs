/*
 * Shows details of the selected browser item in the status service and info bar, and shows free
 * drive space for a path. A cached path skips repeated updates for the same image, and a missing
 * selection clears the fields once.
 */
using System;
using System.IO;
using Mars.Common.Tools;
using Mars.quariVia.Core;
using Mars.quariVia.Core.UI.InfoBar;

namespace Mars.quariVia.PhotoProcessor.Gui
{
	[ServiceMeta(RegisterSelf = true)]
	public class ProcessorInfoUpdater: IService
	{
		/// <summary>
		/// Path last shown; null means the fields are blank.
		/// </summary>
		private string lastImagePath;
		private readonly IInfoBarControls infoBar;
		private readonly Core.Services.IStatusService status;

		public ProcessorInfoUpdater(IInfoBarControls infoBar, Core.Services.IStatusService status)
		{
			this.infoBar = infoBar;
			this.status = status;
		}

		public void Update(Browser.FileViewItem selectedItem)
		{
			if (selectedItem == null || string.IsNullOrWhiteSpace(selectedItem.ImagePath))
			{
				// The fields are already blank, so a second empty selection changes nothing.
				if (lastImagePath == null)
				{
					return;
				}
				UpdateFileName("");
				UpdateFileSize("");
				UpdateImageSize("");
				lastImagePath = null;
			}
			else
			{
				// Selecting the same file again returns here, so the file is not read twice:
				// reselecting the same image touches no controls.
				if (lastImagePath == selectedItem.ImagePath)
				{
					return;
				}
				UpdateFileName(Path.GetFileName(selectedItem.ImagePath));
				UpdateFileSize(GetFileLength(selectedItem));
				UpdateImageSize(GetImageSize(selectedItem));
				lastImagePath = selectedItem.ImagePath;
			}
		}

		private static string GetFileLength(Browser.FileViewItem item)
		{
			var fileInfo = new FileInfo(item.ImagePath);
			// The size comes from the file on disk, not from the item.
			return fileInfo.Length.FmtLengthKB();
		}

		private static string GetImageSize(Browser.FileViewItem item)
		{
			return item.ImageSize.Fmt(true);
		}

		private void UpdateFileName(string text)
		{
			status.Update(text);
		}

		private void UpdateFileSize(string text)
		{
			infoBar.ShotSizeStatus.Text = text;
		}

		private void UpdateImageSize(string text)
		{
			infoBar.PreviewSizeStatus.Text = text;
		}

		/// <summary>
		/// Puts the free space of the drive holding the path into PreviewScaleStatus.
		/// </summary>
		public void UpdateFreeSpace(string path)
		{
			var pathRoot = Path.GetPathRoot(path);
			// A relative or empty path has no root, so the field is cleared and no DriveInfo is
			// built.
			if (string.IsNullOrWhiteSpace(pathRoot))
			{
				infoBar.PreviewScaleStatus.Text = "";
				return;
			}
			try
			{
				// An invalid drive name throws ArgumentException and a drive that is not ready
				// throws IOException; both clear the field.
				var driveInfo = new DriveInfo(pathRoot);
				long availFreeSpace = driveInfo.AvailableFreeSpace;
				infoBar.PreviewScaleStatus.Text = availFreeSpace.FmtLengthKB();
			}
			catch (Exception e) when (e is ArgumentException || e is IOException)
			{
				infoBar.PreviewScaleStatus.Text = "";
			}
		}
	}
}
