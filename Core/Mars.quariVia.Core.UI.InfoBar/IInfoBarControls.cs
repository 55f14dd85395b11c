/*
 * Gives the status bar's labels for the shot size, the preview size and the preview scale.
 */
using System.Windows.Forms;

namespace Mars.quariVia.Core.UI.InfoBar
{
    /// <summary>The status bar's info labels.</summary>
    public interface IInfoBarControls
    {
        ToolStripStatusLabel ShotSizeStatus { get; }

        ToolStripStatusLabel PreviewSizeStatus { get; }

        ToolStripStatusLabel PreviewScaleStatus { get; }
    }
}
