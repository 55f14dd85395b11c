using System.Windows.Forms;

namespace Mars.Common.Options
{
    /// <summary>A page of the options dialog.</summary>
    public interface IOptionPage
    {
        string Caption { get; }

        Control Control { get; }

        /// <summary>Position in the dialog's list.</summary>
        int Index { get; }

        void LoadFromSettings();

        /// <summary>
        /// ErrorText and ApplyAfterRestartText use the empty string, not null, for "nothing to
        /// report", so callers test for emptiness.
        /// </summary>
        void SaveToSettings();

        void Reset();

        /// <summary>Why the page can't be saved; empty when it can.</summary>
        string ErrorText { get; }

        /// <summary>What takes effect only after a restart; empty when nothing.</summary>
        string ApplyAfterRestartText { get; }
    }
}
