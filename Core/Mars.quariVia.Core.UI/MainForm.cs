/*
 * Lays out the main window in its constructor and hands its menu, main panel, commands panel and
 * size labels to the presenter, which fills them. It also serves as the status service, writing
 * status text into a stretching label on the left of the status bar.
 */
using System.Drawing;
using System.Windows.Forms;
using Mars.Common;
using Mars.Common.Controls;
using Mars.quariVia.Core.Services;
using Mars.quariVia.Core.UI.InfoBar;

namespace Mars.quariVia.Core.UI
{
    /// <summary>
    /// The main window: main menu, main panel, commands panel and status bar.
    /// </summary>
    [ServiceMeta(RegisterSelf = true, Shared = true)]
    public class MainForm : Form, IStatusService, IInfoBarControls
    {
        /// <summary>
        /// Spring makes this label take the bar's free width, pushing the three size labels to the
        /// right end.
        /// </summary>
        private readonly ToolStripStatusLabel statusLabel = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };

        public MainForm()
        {
            Text = AppInfo.ProductName;
            Size = new Size(900, 640);
            StartPosition = FormStartPosition.CenterScreen;
            MainMenu = new MenuStrip();
            MainPanel = new Panel { Dock = DockStyle.Fill, Padding = new Padding(4) };
            CommandsPanel = new CommandsPanel { Dock = DockStyle.Right, Width = 170, Padding = new Padding(4) };
            ShotSizeStatus = new ToolStripStatusLabel();
            PreviewSizeStatus = new ToolStripStatusLabel();
            PreviewScaleStatus = new ToolStripStatusLabel();
            var statusBar = new StatusStrip();
            statusBar.Items.AddRange(new ToolStripItem[] { statusLabel, ShotSizeStatus, PreviewSizeStatus, PreviewScaleStatus });
            // Order matters: controls added later are docked first, so the menu and status bar
            // span the full width, the commands panel takes the right edge, and the Fill panel
            // gets what remains.
            Controls.Add(MainPanel);
            Controls.Add(CommandsPanel);
            Controls.Add(statusBar);
            Controls.Add(MainMenu);
            // Makes this strip the form's own menu, so the keyboard can reach it.
            MainMenuStrip = MainMenu;
        }

        public MenuStrip MainMenu { get; private set; }

        public Panel MainPanel { get; private set; }

        public CommandsPanel CommandsPanel { get; private set; }

        public ToolStripStatusLabel ShotSizeStatus { get; private set; }

        public ToolStripStatusLabel PreviewSizeStatus { get; private set; }

        public ToolStripStatusLabel PreviewScaleStatus { get; private set; }

        /// <summary>
        /// Changes only the status text; the size labels are set through their own properties.
        /// </summary>
        public void Update(string text)
        {
            statusLabel.Text = text;
        }
    }
}
