/*
 * Dialog form whose progress bar, label and cancel button are built by the designer partial's
 * InitializeComponent.
 */
using System.Windows.Forms;

namespace Mars.quariVia.PhotoProcessor.Gui.Controls
{
	public partial class ProgressForm : Form
	{
		public ProgressForm()
		{
			InitializeComponent();
		}
	}
}
