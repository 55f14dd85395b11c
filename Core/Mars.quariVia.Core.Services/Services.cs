/*
 * Declares the services for message boxes, the status bar and the camera settings window, and
 * implements the message boxes. MessagingService shows each dialog on the user interface thread
 * and returns its answer. When the caller already has a Windows Forms synchronization context, the
 * dialog runs inline. Otherwise the dialog is scheduled with Observable.Start on the injected
 * scheduler, and Wait blocks the caller until the dialog closes. The first open form, if there is
 * one, owns every dialog.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Windows.Forms;
using Mars.Common;

namespace Mars.quariVia.Core.Services
{
    /// <summary>Message boxes, owned by the main form, callable from any thread.</summary>
    public interface IMessagingService : IService
    {
        void Info(string text);

        void Exclamation(string text);

        /// <summary>Shows an error; true to go on, false to cancel.</summary>
        bool ErrorDialog(string text);

        /// <summary>Asks a question; true for yes.</summary>
        bool QuestionDialog(string text);

        /// <summary>Asks for a text (hidden when a password); null when canceled.</summary>
        string InputDialog(string text, bool password);
    }

    /// <summary>Shows the message boxes on the UI thread and waits for them.</summary>
    public class MessagingService : IMessagingService
    {
        /// <summary>
        /// Used only by callers that lack a Windows Forms context; their thread blocks on it until
        /// the user answers.
        /// </summary>
        private readonly IScheduler uiScheduler;

        public MessagingService(IScheduler uiScheduler)
        {
            this.uiScheduler = uiScheduler;
        }

        public void Info(string text) => Show(text, MessageBoxButtons.OK, MessageBoxIcon.Information);

        public void Exclamation(string text) => Show(text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

        /// <summary>
        /// Cancel, or closing the box, gives false.
        /// </summary>
        public bool ErrorDialog(string text) => Show(text, MessageBoxButtons.OKCancel, MessageBoxIcon.Error) == DialogResult.OK;

        /// <summary>
        /// A Yes/No box; only Yes gives true.
        /// </summary>
        public bool QuestionDialog(string text) => Show(text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;

        /// <summary>
        /// A new modal form is built on each call and disposed after it closes.
        /// </summary>
        public string InputDialog(string text, bool password)
        {
            Func<string> ask = () =>
            {
                using (var form = new Form { Text = AppInfo.ProductName, ClientSize = new System.Drawing.Size(320, 96), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false })
                {
                    // Masks the typed characters when password is true.
                    var box = new TextBox { Left = 10, Top = 30, Width = 300, UseSystemPasswordChar = password };
                    var ok = new Button { Text = "OK", Left = 154, Top = 62, DialogResult = DialogResult.OK };
                    var cancel = new Button { Text = "Cancel", Left = 236, Top = 62, DialogResult = DialogResult.Cancel };
                    form.Controls.AddRange(new Control[] { new Label { Text = text, Left = 10, Top = 8, Width = 300 }, box, ok, cancel });
                    // Enter presses OK and Esc presses Cancel; closing the window also counts as
                    // Cancel.
                    form.AcceptButton = ok;
                    form.CancelButton = cancel;
                    // OK returns the text, which can be empty, unlike null, which means canceled.
                    return form.ShowDialog(Application.OpenForms.Cast<Form>().FirstOrDefault()) == DialogResult.OK ? box.Text : null;
                }
            };
            // A thread with a Windows Forms context is treated as the user interface thread and
            // shows the dialog directly, which avoids blocking on its own queue.
            return SynchronizationContext.Current is WindowsFormsSynchronizationContext ? ask() : Observable.Start(ask, uiScheduler).Wait();
        }

        private DialogResult Show(string text, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // With no open form, the box has no owner.
            Func<DialogResult> show = () => MessageBox.Show(Application.OpenForms.Cast<Form>().FirstOrDefault(), text, AppInfo.ProductName, buttons, icon);
            return SynchronizationContext.Current is WindowsFormsSynchronizationContext ? show() : Observable.Start(show, uiScheduler).Wait();
        }
    }

    /// <summary>The status bar's text (the main form implements it).</summary>
    public interface IStatusService : IService
    {
        void Update(string text);
    }

    /// <summary>The camera settings window.</summary>
    public interface ICameraSettingsUI : IService
    {
        IObservable<bool> FormVisible { get; }

        void Show();

        void Close();

        void SetLocked(bool locked);

        void SetVisible(bool visible);
    }
}
