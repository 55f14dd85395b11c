using System;
using System.Windows.Forms;

namespace Mars.quariVia.PhotoProcessor.Gui.Browser
{
    /// <summary>The browser's list: Backspace raises Back; Enter and double-click raise ItemActivate (ListView's own).</summary>
    public class FileListView : ListView
    {
        /// <summary>Raised on Backspace.</summary>
        public event EventHandler Back;

        /// <summary>Removes the columns and items; Mono's ListView.Clear throws in virtual mode.</summary>
        public new void Clear()
        {
            // "new" hides ListView.Clear only when called through a FileListView reference.
            // Columns go too, so callers must add them again.
            Columns.Clear();
            if (VirtualMode) VirtualListSize = 0; else Items.Clear();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The base handler runs first, so KeyDown subscribers see Backspace before Back is
            // raised.
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Back) Back?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Control keys (Enter, Backspace) are not type-ahead.</summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Control characters never reach base.OnKeyPress, so KeyPress subscribers never see
            // Enter or Backspace.
            if (!char.IsControl(e.KeyChar)) base.OnKeyPress(e);
        }
    }
}
