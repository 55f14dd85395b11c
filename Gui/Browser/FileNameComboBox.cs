using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Mars.quariVia.PhotoProcessor.Gui.Browser
{
    /// <summary>Type-ahead box: completes the typed text to a name in the browser; Enter selects that file.</summary>
    public class FileNameComboBox : ComboBox
    {
        private bool typed;

        public ImageBrowser Browser { get; set; }

        /// <summary>Raised on Enter.</summary>
        public event EventHandler FileNameEntered;

        /// <summary>Completes Text to the first name in the browser that starts with it, selecting the added part.</summary>
        public void AutoComplete()
        {
            var prefix = Text;
            // An empty prefix never completes. With no match, Text stays as typed and the caret
            // goes to its end.
            var name = prefix == "" ? null : Names().FirstOrDefault(n => n.StartsWith(prefix, StringComparison.CurrentCultureIgnoreCase));
            // The casing of the found name replaces the typed casing.
            if (name != null) Text = name;
            // Selects the added part so the next keystroke replaces it. For example, "ab"
            // completed to "abc.jpg" selects 5 characters from index 2.
            Select(prefix.Length, Text.Length - prefix.Length);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode != Keys.Enter) return;
            // Stops the Enter KeyPress, so it isn't taken as input.
            e.SuppressKeyPress = true;
            // Raised only for an exact, case-insensitive match of a shown name.
            if (Names().Any(n => n.Equals(Text, StringComparison.InvariantCultureIgnoreCase))) FileNameEntered?.Invoke(this, EventArgs.Empty);
        }

        private IEnumerable<string> Names()
        {
            // Uses the browser's filter, order and extension visibility, so completions match the
            // list's text.
            return Browser == null ? new string[0] : Browser.FilterItems(Browser.CurrentFolder).Select(i => FileViewItem.GetText(i, Browser.ShowExtensions));
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Only printable keys mark the next text change as typed; deletions and pastes don't
            // complete.
            typed = !char.IsControl(e.KeyChar);
            base.OnKeyPress(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (!typed) return;
            // Reset before AutoComplete, whose own Text assignment raises TextChanged again and
            // must not complete a second time.
            typed = false;
            AutoComplete();
        }
    }
}
