using System;
using Mars.quariVia.Core;

namespace Mars.quariVia.PhotoProcessor.Gui.Services
{
    /// <summary>The processing progress window; every member may be called from any thread.</summary>
    [ServiceMeta(Shared = true)]
    public interface IProgressFormService : IService
    {
        /// <summary>
        /// Raised when the user presses Cancel; the form stays open and the caller decides.
        /// </summary>
        event EventHandler Canceled;

        void SetText(string text);

        void SetProgressLimit(int limit);

        void SetProgress(int value);

        void Show();

        void Hide();
    }
}
