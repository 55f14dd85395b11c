// Stand-in for GongSolutions.Shell's ShellComboBox: a combo box listing the selected folder and its parents.
using System;
using System.Windows.Forms;

namespace GongSolutions.Shell
{
    /// <summary>Shows the selected folder; its drop-down lists the folder and its parents to pick from.</summary>
    public class ShellComboBox : ComboBox
    {
        private ShellItem folder = new ShellItem("");

        public ShellComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            FormattingEnabled = true;
            Fill();
        }

        /// <summary>Raised when the user picks a folder (not when SelectedFolder is set).</summary>
        public event EventHandler SelectedFolderChanged;

        public bool ShowFileSystemPath { get; set; }

        public ShellItem SelectedFolder
        {
            get { return folder; }
            set { folder = value ?? new ShellItem(""); Fill(); }
        }

        private void Fill()
        {
            BeginUpdate();
            Items.Clear();
            for (var item = folder; item != null; item = item.Parent) Items.Insert(0, item);
            SelectedIndex = Items.Count - 1;
            EndUpdate();
        }

        protected override void OnFormat(ListControlConvertEventArgs e)
        {
            base.OnFormat(e);
            if (e.ListItem is ShellItem item) e.Value = ShowFileSystemPath ? item.FileSystemPath : item.DisplayName;
        }

        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            base.OnSelectionChangeCommitted(e);
            if (!(SelectedItem is ShellItem item) || item.Equals(folder)) return;
            folder = item;
            SelectedFolderChanged?.Invoke(this, EventArgs.Empty);
            if (IsHandleCreated) BeginInvoke((Action)Fill); else Fill();
        }
    }
}
