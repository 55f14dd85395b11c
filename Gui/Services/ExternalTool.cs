/*
 * Runs a configured command on a list of image files while a modal dialog is shown, and returns
 * when the command exits or the user closes the dialog. Execute queues two pool workers: one
 * starts and watches the process, and the other closes the dialog when the process side signals.
 * Closing the dialog stops the watching but does not end the process. A start failure is stored
 * and closes the dialog, and Execute then rethrows it on the calling thread.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Mars.quariVia.PhotoProcessor.Gui.Services
{
    public class ExternalTool
    {
        public const string ImageListMacro = "$(ImageList)";
        private const int WaitPeriod = 100;

        private AutoResetEvent processHandle;
        private ManualResetEvent dialogHandle;
        private Exception startError;

        public string Title { get; set; }
        public string Command { get; set; }
        public string Arguments { get; set; }
        public string Directory { get; set; }
        public bool ExecuteAfterProcessing { get; set; }

        public ExternalTool()
        {
            // With the default arguments, the command receives only the quoted file list.
            Arguments = ImageListMacro;
        }

        public void Execute(string[] files)
        {
            var startInfo = new ProcessStartInfo(Command, BuildArguments(files)) { UseShellExecute = false, WorkingDirectory = Directory };
            var dialog = new ExternalToolDialog() { ExternalToolTitle = Title, Owner = Form.ActiveForm };
            processHandle = new AutoResetEvent(false);
            dialogHandle = new ManualResetEvent(false);
            startError = null;

            ThreadPool.QueueUserWorkItem(_ => ExecuteProcess(startInfo));
            ThreadPool.QueueUserWorkItem(_ => MonitorProc(dialog));
            dialog.ShowModal();

            // Setting this releases both MonitorProc's wait and the loop in ExecuteProcess.
            dialogHandle.Set();
            processHandle = null;
            dialogHandle = null;
            if (startError != null) throw startError;
        }

        private void MonitorProc(ExternalToolDialog dialog)
        {
            var events = new WaitHandle[] { processHandle, dialogHandle };
            var signaled = WaitHandle.WaitAny(events);

            if (signaled == 0)
            {
                if (dialog.InvokeRequired)
                {
                    // The monitor runs on a pool thread, so the close is passed to the dialog's UI
                    // thread.
                    dialog.BeginInvoke((System.Action<ExternalToolDialog>)(dlg => dlg.Close()), dialog);
                }
                else
                {
                    dialog.Close();
                }
            }
        }

        private void ExecuteProcess(ProcessStartInfo startInfo)
        {
            Process process;
            try
            {
                process = Process.Start(startInfo);
            }
            catch (Exception e)
            {
                startError = e;
                processHandle?.Set();
                return;
            }

            // A null dialogHandle counts as closed, because Execute clears it after the dialog
            // returns. Each check blocks for up to WaitPeriod, so one pass of the loop can take
            // about 200 ms.
            Func<bool> stillActive = () => !(dialogHandle?.WaitOne(WaitPeriod) ?? true);
            Func<bool> stillExecuting = () => !process.WaitForExit(WaitPeriod);

            do { } while (stillActive() && stillExecuting());

            // This signals only while the dialog is still open, so an exit after the user closed
            // the dialog causes no second close.
            if (stillActive())
            {
                processHandle?.Set();
            }
        }

        private string BuildArguments(System.Collections.Generic.IEnumerable<string> files)
        {
            // Files a.jpg and b c.jpg give "a.jpg" "b c.jpg", which replaces every $(ImageList) in
            // Arguments. An empty list gives an empty string.
            var quoted = files.Select(path => "\"" + path + "\"");
            var imageList = string.Join(" ", quoted);

            return Arguments.Replace(ImageListMacro, imageList);
        }
    }
}
