/*
 * Each call goes through OnUI, which runs the form update on the UI scheduler and blocks the
 * caller until the update is done. The first call builds the single ProgressForm. Its Cancel
 * button then reports through Canceled and does not close the window.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Forms;
using Mars.quariVia.PhotoProcessor.Gui.Controls;

namespace Mars.quariVia.PhotoProcessor.Gui.Services
{
    /// <summary>Drives the <see cref="ProgressForm"/> on the UI thread (the scheduler runs it inline there).</summary>
    public class ProgressFormService : IProgressFormService
    {
        private readonly IScheduler uiScheduler;
        private ProgressForm form;

        public ProgressFormService(IScheduler uiScheduler)
        {
            this.uiScheduler = uiScheduler;
        }

        public event EventHandler Canceled;

        public void SetText(string text) => OnUI(f => f.label1.Text = text);

        public void SetProgressLimit(int limit) => OnUI(f => f.progressBar.Maximum = limit);

        /// <summary>
        /// ProgressBar throws on a value outside its range, so the value is clamped first: with
        /// Minimum 0 and Maximum 10, 15 becomes 10 and -3 becomes 0.
        /// </summary>
        public void SetProgress(int value) => OnUI(f => f.progressBar.Value = Math.Max(f.progressBar.Minimum, Math.Min(f.progressBar.Maximum, value)));

        public void Show() => OnUI(f =>
        {
            if (f.Visible)
            {
                return;
            }
            // The form centres on the first other open form; with none, it keeps its own start
            // position.
            var owner = Application.OpenForms.Cast<Form>().FirstOrDefault(o => o != f);
            f.Owner = owner;
            if (owner != null)
            {
                f.StartPosition = FormStartPosition.Manual;
                f.Location = new Point(owner.Left + (owner.Width - f.Width) / 2, owner.Top + (owner.Height - f.Height) / 2);
            }
            f.Show();
        });

        public void Hide() => OnUI(f => f.Hide());

        private void OnUI(Action<ProgressForm> action)
        {
            // Wait blocks until the action has run and rethrows any exception it raised; the form
            // is created inside the action, so on the scheduler's thread.
            Observable.Start(() => action(form ?? (form = CreateForm())), uiScheduler).Wait();
        }

        private ProgressForm CreateForm()
        {
            var f = new ProgressForm();
            // None keeps a Cancel click from closing the form, so the click only raises Canceled.
            f.btnCancel.DialogResult = DialogResult.None;
            f.btnCancel.Click += (s, e) => Canceled?.Invoke(this, EventArgs.Empty);
            // Closing by the user is refused, so the window goes away only through Hide or a close
            // started by the program.
            f.FormClosing += (s, e) => e.Cancel = e.CloseReason == CloseReason.UserClosing;
            return f;
        }
    }
}
