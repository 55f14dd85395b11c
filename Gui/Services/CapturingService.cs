/*
 * Runs a batch of image files through a Worker on a background task while a progress form reports
 * on the UI thread. The worker calls back into Process for each file, and Process runs the image
 * processing on UIScheduler and blocks until it ends. Canceling goes through OnCancelRequest and
 * the canceled flag under pauseLock. When the task ends, OnCompleted hides the form, reports
 * counts if needed and pushes the result to Completed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Forms;
using ImageProcessorModule;
using Mars.Common;
using Mars.quariVia.Core;
using Mars.quariVia.Core.Protection;
using Mars.quariVia.Core.Services;
using Mars.Common.Tools;

namespace Mars.quariVia.PhotoProcessor.Gui.Services
{
	public class CapturingService : ICapturingService, IService, IImageProcessor, ICapturingServiceUI
	{
		/// <summary>
		/// Emits the success flag once per run; the cancel subscription in Capture also ends on it.
		/// </summary>
		private readonly ISubject<bool> completed = new Subject<bool>();
		private readonly object pauseLock = new object();
		/// <summary>
		/// Shared between the UI thread, which sets it after the user confirms, and the worker
		/// thread, which reads it in Process.
		/// </summary>
		private bool canceled;

		public IObservable<bool> Completed
		{
			get { return completed; }
		}

		public IScheduler UIScheduler { get; set; }
		public IMessagingService MessagingService { get; set; }
		public IProgressFormService ProgressForm { get; set; }
		public IFileSystemService FileSystem { get; set; }
		public IExternalToolsService ExternalToolsService { get; set; }

		public void Capture(string[] files, IFileTarget target)
		{
			canceled = false;
			var worker = CreateWorker(files, target);
			// The task is built first and started only after the form is shown; the culture is set
			// because the task runs on a pool thread.
			var task = new Task(() =>
			{
				Languages.AdjustCurrentThreadCulture();
				worker.Execute();
				OnCompleted(!canceled, files.Length, worker);
			});
			// TakeUntil(completed) drops this subscription when the run ends, so cancel handlers
			// don't pile up across runs.
			Observable.FromEventPattern(h => ProgressForm.Canceled += h, h => ProgressForm.Canceled -= h).TakeUntil(completed)
				.Subscribe(_ => OnCancelRequest());
			// The text starts with file 1; for five files the format gets 1 and 5.
			ProgressForm.SetText(string.Format(Properties.Resources.ProgressFileCount, 1, files.Length));
			ProgressForm.SetProgressLimit(files.Length);
			ProgressForm.SetProgress(0);
			ProgressForm.Show();
			task.Start();
		}

		private void OnCompleted(bool success, int filesCount, Worker worker)
		{
			ProgressForm.Hide();
			// A single file that succeeds gives no report; a cancel or a batch always does, so
			// three files succeeding still reports the counts.
			if (!success || filesCount > 1)
			{
				var messageFmt = success ? Properties.Resources.SuccessReport : Properties.Resources.CanceledReport;
				var message = string.Format(messageFmt, filesCount, worker.SuccessCount, worker.FaceNotFoundCount, worker.CanceledCount);
				MessagingService.Info(message);
			}
			completed.OnNext(success);
		}

		private Worker CreateWorker(string[] files, IFileTarget target)
		{
			var converter = GetImageConverter();
			// With MoveUnprocessed off, the unprocessed destination is null.
			var parameters = new Worker.Parameters(files, target, Properties.Settings.Default.MoveUnprocessed ? Properties.Settings.Default.DestinationUnprocessed : null, Properties.Settings.Default.Remove, Properties.Settings.Default.RemoveToRecycle);
			var worker = new Worker(parameters, this, converter, FileSystem);
			worker.QueryFileOverwrite += QueryFileOverwrite;
			// Observable.Start on UIScheduler followed by First() makes the worker thread wait
			// until the UI has been updated.
			worker.FileProcessing += (obj, args) => 
				Observable.Start(() => ProgressForm.SetText(string.Format(Properties.Resources.ProgressFileCount, args.Data, files.Length)), UIScheduler).First();
			worker.FileProcessed += (obj, args) =>
				Observable.Start(() => ProgressForm.SetProgress(args.Data - 1), UIScheduler).First();
			worker.FilePostProcess += (s, e) => 
				Observable.Start(() => ExternalToolsService.ExecutePostProcess(new string[] { e.FileName }), UIScheduler).First();
			worker.FileError += (obj, args) =>
			{
				var message = string.Format(Properties.Resources.FileProcessingError, args.FileName) + "\n\n" + args.Error;
				// Declining the error dialog marks the event as canceled for the worker.
				if (!MessagingService.ErrorDialog(message))
				{
					args.Cancel = true;
				}
			};
			worker.ProcessingError += (obj, args) => 
				MessagingService.Exclamation(Properties.Resources.ProcessingError + "\n\n" + args.Data);
			// This handler does not call First(), so the worker does not wait for the form to
			// hide.
			worker.Completed += (obj, args) => 
				Observable.Start(() => ProgressForm.Hide(), UIScheduler);
			return worker;
		}

		private void QueryFileOverwrite(object sender, FileOverwriteEventArgs e)
		{
			Observable.Start(() =>
			{
				// Replace always overwrites, Query asks the user, and any other mode refuses; the
				// caller waits while this runs on the UI thread.
				var mode = (OverwriteFile)Properties.Settings.Default.Overwrite;
				e.ShouldOverwrite = mode == OverwriteFile.Replace
					|| 
					(mode == OverwriteFile.Query 
						&& (MessagingService.QuestionDialog(string.Format(Properties.Resources.ConfirmFileOverwrite, e.FileName))));
			}, UIScheduler).First();
		}

		public bool ShouldOverwriteFile(string filePath)
		{
			var e = new FileOverwriteEventArgs{FileName = filePath};
			QueryFileOverwrite(null, e);
			return e.ShouldOverwrite;
		}

		private static ImageFormatConverter GetImageConverter()
		{
			// Format 0 picks the default converter; any other value N picks Infos[N - 1], so 2
			// selects Infos[1].
			return Properties.Settings.Default.DestinationFormat == 0
				? ImageFormatConverter.Default
				: new ImageFormatConverter(ImageFormatConverter.Infos[Properties.Settings.Default.DestinationFormat - 1]);
		}

		private void OnCancelRequest()
		{
			// Holding the lock while the dialog is open makes the worker's next Process call wait
			// for the answer, which pauses the batch.
			lock (pauseLock)
			{
				// Once a cancel has been confirmed, later cancel clicks open no dialog.
				if (!canceled && MessagingService.QuestionDialog(Properties.Resources.ConfirmCancel))
				{
					canceled = true;
				}
			}
		}

		/// <summary>
		/// Returns Canceled at once after a cancel; otherwise it processes the file on the UI
		/// thread and blocks until the result is set.
		/// </summary>
		public ImageProcessorResult Process(string fileName)
		{
			lock (pauseLock)
			{
				if (canceled)
				{
					return ImageProcessorResult.Canceled;
				}
			}
			var result = ImageProcessorResult.Success;
			Observable.Start(() =>
			{
				var mode = (ImageProcessorModule.ImageProcessorMode)Core.Properties.Settings.Default.ProcessingWindowMode;
				result = ImageProcessing.Process(fileName, mode);
				DrawDemoText(fileName);
			}, UIScheduler).First();
			return result;
		}

		private static void DrawDemoText(string filename)
		{
			if (ProtectionStatus.DemoMode)
			{
				// A Bitmap opened from a file keeps that file locked until it is disposed, so the
				// image is saved to a sibling temporary path and swapped in after the using block
				// ends.
				var filenameTmp = filename + "____$$";
				using (var bitmap = new Bitmap(filename))
				{
					string text = string.Format(TxtRes.DemoText, AppInfo.ProductName);
					bitmap.DrawDemoText(text);
					bitmap.Save(filenameTmp);
				}
				File.Delete(filename);
				File.Move(filenameTmp, filename);
			}
		}
	}
}
