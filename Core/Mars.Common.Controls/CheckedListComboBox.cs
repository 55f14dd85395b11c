/*
 * Shows a drop-down of check boxes in place of the combo box's own list. Opening the combo box
 * closes its native list, then fills a borderless popup form with a copy of the items, checking
 * each one whose index is in the checked set, and places it under the box. Each check made in the
 * popup goes through SetItemChecked, which updates the set and rebuilds the text. Hiding the popup
 * records the time and raises DropDownClosed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Mars.Common.Controls
{
    /// <summary>A combo box whose drop-down is a list of its items with check boxes; its text names the checked ones.</summary>
    public class CheckedListComboBox : ComboBox
    {
        /// <summary>
        /// Holds the checked indices in ascending order, so the text names the items in list order;
        /// the popup is rebuilt from this set each time it opens.
        /// </summary>
        private readonly SortedSet<int> checkedIndices = new SortedSet<int>();
        private readonly CheckedListBox list = new CheckedListBox { CheckOnClick = true, IntegralHeight = false, Dock = DockStyle.Fill };
        /// <summary>
        /// A top-level form rather than a child control, so it can reach past the owner form's
        /// edges.
        /// </summary>
        private readonly Form popup = new Form { FormBorderStyle = FormBorderStyle.None, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual };
        private int closedAt;

        public CheckedListComboBox()
        {
            popup.Controls.Add(list);
            // Clicking anywhere outside the popup deactivates it, and it closes.
            popup.Deactivate += (s, e) => popup.Hide();
            list.LostFocus += (s, e) => popup.Hide();
            popup.VisibleChanged += (s, e) =>
            {
                if (popup.Visible) return;
                // This time lets ShowList tell a click that closed the popup from a click that
                // should open it.
                closedAt = Environment.TickCount;
                DropDownClosed?.Invoke(this, EventArgs.Empty);
            };
            // ItemCheck fires before the box changes, so NewValue is the state being set.
            list.ItemCheck += (s, e) => SetItemChecked(e.Index, e.NewValue == CheckState.Checked);
            list.KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Enter) popup.Hide(); };
        }

        /// <summary>Raised when the check list closes.</summary>
        public new event EventHandler DropDownClosed;

        public IEnumerable<int> CheckedIndices => checkedIndices.ToArray();

        public void SetItemChecked(int index, bool value)
        {
            if (index < 0 || index >= Items.Count) return;
            if (value) checkedIndices.Add(index); else checkedIndices.Remove(index);
            // Items A, B, C with 0 and 2 checked give "A, C"; with all three checked the text is
            // "All".
            Text = checkedIndices.Count == Items.Count ? "All" : string.Join(", ", checkedIndices.Select(i => GetItemText(Items[i])));
        }

        protected override void OnDropDown(EventArgs e)
        {
            base.OnDropDown(e);
            // Deferred, so the base drop-down handling ends before the native list is closed and
            // the popup is shown.
            BeginInvoke((Action)ShowList);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Swallows typing, so the text only ever comes from the checks.
            e.Handled = true;
        }

        protected override void Dispose(bool disposing)
        {
            // The popup is not in Controls, so it has to be disposed here.
            if (disposing) popup.Dispose();
            base.Dispose(disposing);
        }

        private void ShowList()
        {
            DroppedDown = false;
            if (popup.Visible) popup.Hide();
            // A popup hidden at tick 1000 and a ShowList at tick 1120 gives 120 < 300, so the
            // click that closed the list does not reopen it.
            if (Environment.TickCount - closedAt < 300) return;
            list.Items.Clear();
            for (var i = 0; i < Items.Count; i++) list.Items.Add(Items[i], checkedIndices.Contains(i));
            // With ItemHeight 15 and 4 items, the height is min(DropDownHeight, 66).
            popup.Bounds = new Rectangle(PointToScreen(new Point(0, Height)), new Size(Width, Math.Min(DropDownHeight, list.ItemHeight * Items.Count + 6)));
            popup.Owner = FindForm();
            popup.Show();
            list.Focus();
        }
    }
}
