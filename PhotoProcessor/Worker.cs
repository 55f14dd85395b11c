/*
 * Runs a batch of image files through processing, format conversion and delivery, one file at a
 * time. Execute copies each source into a per-run temp folder and processes the copy. Successful
 * results are converted and handed to the configured IFileTarget, and other results are moved to
 * an optional unprocessed folder. Each step reports through events, and FileError handlers can
 * stop the batch. The counters are reset at the start of each Execute. After the loop, any files
 * left unaccounted for are added to CanceledCount, and Completed is then raised with the overall
 * success flag.
 */
using Exception = System.Exception;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;

namespace Mars.quariVia.PhotoProcessor
{
    using System;
    using System.IO;
    using System.Reactive.Concurrency;
    using Common.Logging;
    using Common.Tools;
    using ImageProcessorModule;


    public class Worker
    {
        private readonly IImageProcessor imageProcessor;
        private readonly IImageFormatConverter converter;
        private readonly IFileSystemService fileSystem;
        private readonly Parameters parameters;

        /// <summary>
        /// SuccessCount, CanceledCount and FaceNotFoundCount split the input files. After Execute,
        /// CountUnprocessedFiles makes their sum at least Files.Length.
        /// </summary>
        public int SuccessCount { get; private set; }

        public int CanceledCount { get; private set; }

        public int FaceNotFoundCount { get; private set; }

        public IScheduler UIScheduler { get; set; }

        public Worker(Parameters parameters,
            IImageProcessor imageProcessor, IImageFormatConverter converter, IFileSystemService fileSystem
            )
        {
            this.parameters = parameters;
            this.imageProcessor = imageProcessor;
            this.converter = converter;
            this.fileSystem = fileSystem;
        }

        public void Execute()
        {
            bool success = true;
            // The counters are reset here so the same Worker can run Execute more than once.
            this.SuccessCount = 0;
            this.FaceNotFoundCount = 0;
            this.CanceledCount = 0;

            try
            {
                // A random folder name keeps copies from separate runs apart.
                var tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Directory.CreateDirectory(tempDir);
                // FileProcessing receives the 1-based position of the file about to start, so the
                // first file is reported as 1.
                int processedCount = 1; //1 based index
                foreach (var sourceFile in parameters.Files)
                {
                    OnFileProcessing(processedCount);

                    try
                    {
                        success = ProcessFile(tempDir, sourceFile);
                    }
                    catch (Exception ex)
                    {
                        // An exception with Cancel left false leaves success at its earlier value,
                        // which is true, so the batch goes on. That file is not counted until
                        // CountUnprocessedFiles.
                        if (OnFileError(sourceFile, ex))
                            success = false;
                    }

                    // The loop stops on a Failed result or a cancel from a FileError handler, and
                    // the remaining files are later counted as canceled.
                    if (!success)
                        break;
                    ++processedCount;
                    OnFileProcessed(processedCount);
                }
                // Reached after a break too. If an exception escapes the loop, the catch below
                // runs instead and the folder is left in place.
                Directory.Delete(tempDir, true);
            }
            catch (Exception ex)
            {
                success = false;
                OnProcessingError(ex);
            }

            // This runs before Completed so handlers see totals that cover every input file.
            CountUnprocessedFiles();

            OnCompleted(success);
        }

        /// <summary>
        /// ProcessFile returns false only for a Failed result. Every other outcome is handled here
        /// and lets the batch continue.
        /// </summary>
        private bool ProcessFile(string tempDir, string sourceFile)
        {
            bool success = true;
            var tempFile = CopyFileToTempDir(tempDir, sourceFile);
            var result = ProcessImage(tempFile);
            if (ShouldProceedWithResult(result))
            {
                var newTempFile = converter.Convert(tempFile);
                OnPostProcess(newTempFile);
                ProceedWithProcessedFile(sourceFile, newTempFile, result);
            }
            else
            {
                // Failed stops the batch and leaves the source where it is. FaceNotFound moves the
                // source and counts it in FaceNotFoundCount. Any other result moves the source and
                // counts it as canceled. The order of the case labels has no effect.
                switch (result)
                {
                    case ImageProcessorResult.Failed:
                        success = false;
                        break;
                    default:
                        MoveUnprocessedFile(sourceFile);
                        ++CanceledCount;
                        break;
                    case ImageProcessorResult.FaceNotFound:
                        MoveUnprocessedFile(sourceFile);
                        UpdateCounters(result);
                        break;
                }
                // On the proceed path the temp file is left for the target or deleted by
                // ProceedWithProcessedFile, so it is deleted here only.
                File.Delete(tempFile);
            }
            return success;
        }

        private static string CopyFileToTempDir(string tempDir, string sourceFile)
        {
            // The copy keeps the source file name, so an earlier copy with the same name is
            // overwritten, which is why CopyTo is passed true.
            var tempFile = IOUtils.CombinePath(tempDir, Path.GetFileName(sourceFile));
            var sourceFileInfo = new FileInfo(sourceFile);
            var copiedFileInfo = sourceFileInfo.CopyTo(tempFile, true);
            // Clearing ReadOnly lets the converter delete the copy and lets the recursive
            // Directory.Delete remove the folder.
            copiedFileInfo.Attributes &= ~FileAttributes.ReadOnly;
            return tempFile;
        }

        private void MoveUnprocessedFile(string sourceFile)
        {
            // With no unprocessed destination set, the source stays where it is.
            if (!parameters.MoveUnprocessed)
                return;

            var destFile = IOUtils.CombinePath(parameters.UnprocessedDestination,
                Path.GetFileName(sourceFile));

            // An existing file is replaced only if a QueryFileOverwrite handler agrees. If the
            // handler declines, neither branch runs and the source stays in place.
            if (File.Exists(destFile) && ShouldOverwriteFile(destFile))
            {
                DeleteFile(destFile);
                MoveFile(sourceFile, destFile);
            }
            else if (!File.Exists(destFile))
                MoveFile(sourceFile, destFile);
        }

        private void MoveFile(string sourceFile, string destFile)
        {
            // File.Copy does not overwrite, so callers first make sure destFile is absent. The
            // source is removed only when RemoveSource is set, which makes this a copy otherwise.
            File.Copy(sourceFile, destFile);

            if (parameters.RemoveSource)
                DeleteFile(sourceFile);
        }

        private void ProceedWithProcessedFile(string sourceFile, string tempFile, ImageProcessorResult result)
        {
            // If the target refuses the file, the converted temp file is deleted and the source is
            // routed to the unprocessed folder like a canceled file.
            if (SendToTarget(sourceFile, tempFile))
            {
                UpdateCounters(result);
            }
            else
            {
                File.Delete(tempFile);
                ++CanceledCount;
                MoveUnprocessedFile(sourceFile);
            }
        }

        private ImageProcessorResult ProcessImage(string tempFile)
        {
            return imageProcessor.Process(tempFile);
        }

        private static bool ShouldProceedWithResult(ImageProcessorResult result)
        {
            // Both results count as processed images that go on to conversion and delivery.
            return result == ImageProcessorResult.Success
                || result == ImageProcessorResult.SkinDetectionApplied;
        }

        /// <summary>
        /// Settings for one batch, fixed at construction.
        /// </summary>
        public class Parameters
        {
            public string[] Files { get; private set; }
            public IFileTarget Target { get; private set; }
            public string UnprocessedDestination { get; private set; }
            public bool RemoveSource { get; private set; }
            public bool RemoveToRecycle { get; private set; }
            /// <summary>
            /// True when an unprocessed destination is given; an empty string turns moving off.
            /// </summary>
            public bool MoveUnprocessed { get { return !StringExtensions.IsNullOrEmpty(UnprocessedDestination); } }

            public Parameters(string[] files, IFileTarget target, string unprocessedDestination, bool removeSource, bool removeToRecycle)
            {
                Files = files;
                Target = target;
                UnprocessedDestination = unprocessedDestination;
                RemoveSource = removeSource;
                RemoveToRecycle = removeToRecycle;
            }
        }

        #region Events
        public class FileEventArgs : System.EventArgs
        {
            public string FileName { get; set; }
        }

        public class FileErrorEventArgs : FileEventArgs
        {
            public string Error { get; set; }
            /// <summary>
            /// Handlers set Cancel to true to stop the batch after this file.
            /// </summary>
            public bool Cancel { get; set; }
        }

        public event EventHandler<EventArgs<int>> FileProcessing;
        public event EventHandler<EventArgs<int>> FileProcessed;
        /// <summary>
        /// The empty default handler lets OnPostProcess invoke the event directly without a null
        /// check. The other events are raised through RaiseSafe.
        /// </summary>
        public event EventHandler<FileEventArgs> FilePostProcess = (s, e) => { };
        public event EventHandler<FileErrorEventArgs> FileError;
        public event EventHandler<EventArgs<string>> ProcessingError;
        public event EventHandler<EventArgs<bool>> Completed;

        private void OnFileProcessing(int fileCount)
        {
            FileProcessing.RaiseSafe(this, new EventArgs<int> { Data = fileCount });
        }

        private void OnFileProcessed(int fileCount)
        {
            FileProcessed.RaiseSafe(this, new EventArgs<int> { Data = fileCount });
        }

        /// <returns>True if cancel processing</returns>
        private bool OnFileError(string fileName, Exception exception)
        {
            // The log gets the full exception text, while handlers get only its Message.
            var message = string.Format("File error: {0}", exception);
            Log.Error(message);
            var e = new FileErrorEventArgs
            {
                FileName = fileName,
                Error = exception.Message,
                Cancel = false
            };
            FileError.RaiseSafe(this, e);
            return e.Cancel;
        }

        private void OnProcessingError(Exception exception)
        {
            var message = string.Format("Processing error: {0}", exception);
            Log.Error(message);
            ProcessingError.RaiseSafe(this, new EventArgs<string> { Data = exception.Message });
        }

        private void OnCompleted(bool success)
        {
            // Data is false if a file result was Failed, a FileError handler cancelled, or an
            // exception escaped the loop.
            Completed.RaiseSafe(this, new EventArgs<bool> { Data = success });
        }


        #endregion

        #region File overwrite event
        public event EventHandler<FileOverwriteEventArgs> QueryFileOverwrite;

        private bool ShouldOverwriteFile(string destFile)
        {
            // ShouldOverwrite starts false, so with no handler an existing file is never replaced.
            var e = new FileOverwriteEventArgs
            {
                FileName = destFile,
                ShouldOverwrite = false
            };
            QueryFileOverwrite.RaiseSafe(this, e);
            return e.ShouldOverwrite;
        }

        #endregion

        private void OnPostProcess(string filePath)
        {
            FilePostProcess(this, new FileEventArgs { FileName = filePath });
        }

        private bool SendToTarget(string sourceFile, string tempFile)
        {
            // Accept receives the converted temp file first and the original source second. The
            // source is deleted only when the target accepts and RemoveSource is set.
            var accepted = parameters.Target.Accept(tempFile, sourceFile);
            if (accepted && parameters.RemoveSource)
                DeleteFile(sourceFile);
            return accepted;
        }

        private void DeleteFile(string path)
        {
            fileSystem.DeleteFile(path);
        }

        private void UpdateCounters(ImageProcessorResult result)
        {
            // FaceNotFound has its own counter, and every other result, including Success and
            // SkinDetectionApplied, counts as a success.
            switch (result)
            {
                case ImageProcessorResult.FaceNotFound:
                    ++FaceNotFoundCount;
                    break;
                case ImageProcessorResult.SkinDetectionApplied:
                    ++SuccessCount;
                    break;
                default:
                    ++SuccessCount;
                    break;
            }
        }

        private void CountUnprocessedFiles()
        {
            //Handle scenario when processing was cancelled and some files are left unprocessed
            var totalAccounted = SuccessCount + CanceledCount + FaceNotFoundCount;

            // For example, with 10 files and a stop after 3 successes and 1 canceled file, 4 are
            // accounted for, so CanceledCount becomes 1 + 6 = 7. The stopping file is among the 6.
            if (totalAccounted < parameters.Files.Length)
                CanceledCount += (parameters.Files.Length - totalAccounted);
        }
    }
}
