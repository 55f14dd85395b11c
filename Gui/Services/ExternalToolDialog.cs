/*
 * A fixed-size dialog with a one-line label and a Close button: setting ExternalToolTitle fills
 * both the caption and the label, and ShowModal blocks the caller until the form closes.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Mars.quariVia.PhotoProcessor.Gui.Services
{
    /// <summary>Shown while an external tool runs; closed by the tool's end or by its Close button.</summary>
    public class ExternalToolDialog : Form
    {
        private readonly Label label = new Label { Location = new Point(12, 15), Size = new Size(296, 30), AutoEllipsis = true };
        private string title;

        public ExternalToolDialog()
        {
            var close = new Button { Text = "Close", Location = new Point(233, 55), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { label, close });
            ClientSize = new Size(320, 90);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            // Enter and Esc both press Close, and its Cancel result ends the modal loop.
            AcceptButton = CancelButton = close;
            // Creates the window handle here, when the form is built, instead of when it is first
            // shown.
            CreateHandle();
        }

        public string ExternalToolTitle
        {
            get { return title; }
            // A title of Resize gives the caption Resize and the label Running Resize...;
            // AutoEllipsis cuts a long text to fit the label.
            set { Text = title = value; label.Text = string.Format("Running {0}...", value); }
        }

        public void ShowModal()
        {
            ShowDialog(Owner);
        }
    }
}
