/*
 * Deletes files to the recycle bin or permanently, as the settings say, and copies or moves file
 * sets through IOUtils shell operations.
 */
using System.IO;
using Mars.Common.Tools;
using Mars.quariVia.Core;

namespace Mars.quariVia.PhotoProcessor.Gui.Services
{
	public class FileSystemService: IFileSystemService, IService
	{
		public void DeleteFile(string path)
		{
			// The setting is read on every call, so a change takes effect on the next delete.
			if (Properties.Settings.Default.RemoveToRecycle)
			{
				DeleteFileToRecycleBin(path);
			}
			else
			{
				DeleteFilePermanently(path);
			}
		}

		private void DeleteFileToRecycleBin(string path)
		{
			IOUtils.MoveToRecycleBin(path);
		}

		private void DeleteFilePermanently(string path)
		{
			File.Delete(path);
		}

		public void DoFileOperation(string[] files, string target, FileOperation operation)
		{
			// Any operation other than Copy or Move does nothing.
			switch (operation)
			{
				case FileOperation.Copy:
					IOUtils.ShellFileOperationCopy(files, target);
					break;
				case FileOperation.Move:
					IOUtils.ShellFileOperationMove(files, target);
					break;
			}
		}
	}
}
