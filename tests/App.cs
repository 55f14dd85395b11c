/*
 * Runs one shared STA thread with a message loop and builds the program's container and main
 * window on it. Tests reach controls by type, menu path or button text, always through Run, which
 * blocks, or Post, which does not. Dispose closes the window and reloads the settings, so the next
 * App starts from what was saved. Messages records each shown text and answers from Answer and the
 * Inputs queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Autofac;
using Mars.Common.Controls;
using Mars.quariVia.Core.Services;
using Mars.quariVia.Core.UI;
using Mars.quariVia.PhotoProcessor.Gui;
using Mars.quariVia.PhotoProcessor.Gui.Browser;
using Xunit;
using GuiSettings = Mars.quariVia.PhotoProcessor.Gui.Properties.Settings;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The program joined as Program joins it, on the tests' user interface thread; the test's own
    /// messaging service answers its questions.
    /// </summary>
    internal sealed class App : IDisposable
    {
        /// <summary>
        /// Created once for the whole run, so every App and every test shares this thread.
        /// </summary>
        private static readonly Control Ui = StartUiThread();
        public readonly Messages Messages = new Messages();
        public IContainer Container;
        public MainForm Form;
        public ImageBrowser Browser;

        /// <summary>
        /// The path is written to the settings before the window is built, so the browser opens
        /// there.
        /// </summary>
        public App(string path = null, string[] args = null, Action<ContainerBuilder> configure = null)
        {
            if (path != null)
                GuiSettings.Default.Path = path;
            Run(() =>
            {
                // The second argument, if any, becomes the TWAIN transfer file; with no args it is
                // set to null.
                Mars.quariVia.Core.CaptureDestinations.TwainCaptureDestination.TransferFile = args?[1];
                Container = new Program().BuildContainer(b =>
                {
                    b.RegisterInstance(Messages).As<IMessagingService>();
                    // Runs after the messaging registration, so a test can register its own
                    // services in place of it; in Autofac the last registration wins.
                    configure?.Invoke(b);
                });
                Form = Container.Resolve<CoreMainFormPresenterBase>().MainForm;
                Form.Show();
                Browser = Find<ImageBrowser>(Form);
            });
        }

        public string[] Items
        {
            // The list is virtual: the count comes from VirtualListSize and each item is fetched
            // by index.
            get { return Run(() => Enumerable.Range(0, ListView.VirtualListSize).Select(i => ListView.Items[i].Text).ToArray()); }
        }

        public FileListView ListView
        {
            get { return Find<FileListView>(Form); }
        }

        private static Control StartUiThread()
        {
            Control control = null;
            var ready = new ManualResetEventSlim();
            // A background thread, so the message loop does not keep the process alive after the
            // tests end.
            var thread = new Thread(() =>
            {
                // The control is created on the new thread, so Invoke on it runs work there.
                control = new Control();
                control.CreateControl();
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Returns only once the control's handle exists, so Invoke can be used at once.
            ready.Wait();
            return control;
        }

        public static void Run(Action action)
        {
            // Invoke waits for the action and rethrows its exception on the calling thread, so an
            // assertion inside it fails the test.
            Ui.Invoke(action);
        }

        public static T Run<T>(Func<T> function)
        {
            return (T)Ui.Invoke(function);
        }

        /// <summary>
        /// Starts a command that may open a modal dialog, without waiting for it.
        /// </summary>
        public static void Post(Action action)
        {
            // BeginInvoke returns at once, so a dialog's modal loop can run on the UI thread while
            // the test thread goes on.
            Ui.BeginInvoke(action);
        }

        public static void WaitFor(Func<bool> condition)
        {
            // Checks up to 200 times, 50 ms apart (about ten seconds), then asserts once more so a
            // timeout fails the test.
            for (int i = 0; i < 200 && !Run(condition); i++)
                Thread.Sleep(50);
            Assert.True(Run(condition));
        }

        public static T Find<T>(Control root) where T : Control
        {
            return All(root).OfType<T>().FirstOrDefault();
        }

        public static IEnumerable<Control> All(Control root)
        {
            // Root first, then each child's subtree in order, so Find returns the first match in
            // depth-first order.
            return new[] { root }.Concat(root.Controls.Cast<Control>().SelectMany(All));
        }

        /// <summary>
        /// Calls a protected member as the user's input would.
        /// </summary>
        public static void Raise(object target, string method, object args)
        {
            // Walks from the runtime type toward its bases; DeclaredOnly makes each level search
            // only its own methods, and the parameter type must equal args' runtime type.
            for (var type = target.GetType(); ; type = type.BaseType)
            {
                var found = type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, new[] { args.GetType() }, null);
                if (found != null)
                {
                    found.Invoke(target, new[] { args });
                    return;
                }
            }
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// The main menu's item at the path of texts.
        /// </summary>
        public ToolStripMenuItem Menu(params string[] path)
        {
            var items = Form.MainMenu.Items;
            ToolStripMenuItem item = null;
            foreach (var text in path)
            {
                // Each step searches the previous item's drop-down; Single throws when no item, or
                // more than one, has the text or tooltip.
                item = items.OfType<ToolStripMenuItem>().Single(i => i.Text == text || i.ToolTipText == text);
                items = item.DropDownItems;
            }
            return item;
        }

        public CommandButton Button(string text)
        {
            return Form.CommandsPanel.Controls.OfType<CommandButton>().Single(b => b.Text == text);
        }

        public void Select(params string[] names)
        {
            Run(() =>
            {
                ListView.SelectedIndices.Clear();
                for (int i = 0; i < ListView.VirtualListSize; i++)
                    if (names.Contains(ListView.Items[i].Text))
                        ListView.SelectedIndices.Add(i);
                // The selection change is then raised by hand, as a click would raise it.
                Raise(ListView, "OnSelectedIndexChanged", EventArgs.Empty);
            });
        }

        /// <summary>
        /// Closes the window as the user does, then reads the saved settings back.
        /// </summary>
        public void Dispose()
        {
            Run(() =>
            {
                Form.Close();
                Container.Dispose();
            });
            // Reload drops the values held in memory and reads the saved ones, so the tests check
            // what was saved.
            GuiSettings.Default.Reload();
            Mars.quariVia.Core.Properties.Settings.Default.Reload();
        }
    }

    /// <summary>
    /// Records the program's messages and answers its questions.
    /// </summary>
    internal sealed class Messages : IMessagingService
    {
        public readonly List<string> Shown = new List<string>();
        /// <summary>
        /// Returned by both ErrorDialog and QuestionDialog; true unless a test changes it.
        /// </summary>
        public bool Answer = true;

        public void Info(string text) { Shown.Add(text); }

        public void Exclamation(string text) { Shown.Add(text); }

        public bool ErrorDialog(string text) { Shown.Add(text); return Answer; }

        public bool QuestionDialog(string text) { Shown.Add(text); return Answer; }

        public readonly Queue<string> Inputs = new Queue<string>();

        /// <summary>
        /// Answers come in queue order; once the queue is empty, the answer is null.
        /// </summary>
        public string InputDialog(string text, bool password) { Shown.Add(text); return Inputs.Count > 0 ? Inputs.Dequeue() : null; }
    }
}
