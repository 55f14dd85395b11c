/*
 * Builds and shows the options dialog from the registered pages. Pages matching a predicate set by
 * ExcludePages are left out for the next Show only; the rest are ordered by Index. The form loads
 * each page from settings, lists them by caption and shows the selected page's control. OK first
 * checks every page for an error and stops at the first one; otherwise it saves all pages, then
 * every module's settings, and reports any restart notes. On close, the page controls are taken
 * off the form so they outlive it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mars.Common.Options;
using Mars.Common.Profiles;

namespace Mars.quariVia.Core.Options
{
    /// <summary>The options dialog.</summary>
    public interface IOptionsService : IService
    {
        /// <summary>Leaves out the matching pages at the next Show().</summary>
        void ExcludePages(Func<IOptionPage, bool> predicate);

        void Show();
    }

    /// <summary>Shows the registered option pages by Index; OK saves them and the modules' settings.</summary>
    public class OptionsService : IOptionsService
    {
        private readonly IEnumerable<IOptionPage> pages;
        private readonly IEnumerable<ModuleAppSettings> modules;
        /// <summary>
        /// Holds a one-shot filter; Show clears it.
        /// </summary>
        private Func<IOptionPage, bool> excluded;

        public OptionsService(IEnumerable<IOptionPage> pages, IEnumerable<ModuleAppSettings> modules)
        {
            this.pages = pages;
            this.modules = modules;
        }

        public void ExcludePages(Func<IOptionPage, bool> predicate)
        {
            excluded = predicate;
        }

        public void Show()
        {
            // Null means nothing is excluded.
            var shown = pages.Where(p => excluded == null || !excluded(p)).OrderBy(p => p.Index).ToList();
            excluded = null;
            // The dialog is owned by the first open form, or by none when no form is open.
            using (var form = new OptionsForm(shown, modules))
                form.ShowDialog(Application.OpenForms.Cast<Form>().FirstOrDefault());
        }
    }

    /// <summary>The options dialog's form: page list on the left, the selected page on the right.</summary>
    public class OptionsForm : Form
    {
        public readonly ListBox lstPages = new ListBox { Dock = DockStyle.Left, Width = 160, IntegralHeight = false };
        public readonly Panel pnlPage = new Panel { Dock = DockStyle.Fill, Padding = new Padding(6) };
        public readonly Button btnOk = new Button { Text = "OK" }, btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel }, btnReset = new Button { Text = "Reset" };
        private readonly IList<IOptionPage> pages;
        private readonly IEnumerable<ModuleAppSettings> modules;

        public OptionsForm(IList<IOptionPage> pages, IEnumerable<ModuleAppSettings> modules)
        {
            this.pages = pages;
            // A null module list is treated as empty.
            this.modules = modules ?? Enumerable.Empty<ModuleAppSettings>();
            Text = "Options";
            ClientSize = new System.Drawing.Size(640, 440);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = MinimizeBox = MaximizeBox = false;
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Padding = new Padding(4) };
            // With right-to-left flow, Cancel sits at the right edge and Reset at the left.
            bar.Controls.AddRange(new Control[] { btnCancel, btnOk, btnReset });
            // Added first, the panel is docked last, so it fills what the page list and the button
            // bar leave.
            Controls.AddRange(new Control[] { pnlPage, lstPages, bar });
            btnOk.Click += (s, e) => Ok();
            // Only the page shown now is reset; with nothing selected, nothing happens.
            btnReset.Click += (s, e) => (lstPages.SelectedIndex >= 0 ? pages[lstPages.SelectedIndex] : null)?.Reset();
            lstPages.SelectedIndexChanged += (s, e) => ShowPage();
            // Each page reads its settings before it is shown; a page without a caption is listed
            // by its type name.
            foreach (var page in pages)
            {
                page.LoadFromSettings();
                lstPages.Items.Add(string.IsNullOrEmpty(page.Caption) ? page.GetType().Name : page.Caption);
            }
            // Selecting here raises SelectedIndexChanged, which shows the first page.
            if (pages.Count > 0)
                lstPages.SelectedIndex = 0;
        }

        private void ShowPage()
        {
            // Only the selected page's control stays in the panel.
            pnlPage.Controls.Clear();
            var control = pages[lstPages.SelectedIndex].Control;
            control.Dock = DockStyle.Fill;
            pnlPage.Controls.Add(control);
        }

        private void Ok()
        {
            // Any page with an error text blocks OK: its page is selected, its message shown, and
            // nothing is saved.
            var bad = pages.FirstOrDefault(p => !string.IsNullOrEmpty(p.ErrorText));
            if (bad != null)
            {
                lstPages.SelectedIndex = pages.IndexOf(bad);
                MessageBox.Show(this, bad.ErrorText, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // Pages write into the settings objects first, so the module saves below store their
            // values.
            foreach (var page in pages)
                page.SaveToSettings();
            foreach (var module in modules)
                module.ModuleSettings?.Save();
            // A note repeated by several pages is shown once, one per line.
            var restart = string.Join("\n", pages.Select(p => p.ApplyAfterRestartText).Where(t => !string.IsNullOrEmpty(t)).Distinct());
            if (restart.Length > 0)
                MessageBox.Show(this, restart, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            // Setting the result closes the modal dialog.
            DialogResult = DialogResult.OK;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            pnlPage.Controls.Clear(); // the pages' controls live on: don't dispose them with the form
            base.OnFormClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            // Dispose can run without the form having closed, so the controls are detached here
            // too.
            if (disposing)
                pnlPage.Controls.Clear();
            base.Dispose(disposing);
        }
    }
}
