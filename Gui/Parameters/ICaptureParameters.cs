namespace Mars.quariVia.PhotoProcessor.Gui.Parameters
{
    /// <summary>The files and target of one processing run, gathered from the browser.</summary>
    public interface ICaptureParameters
    {
        bool IsValid { get; }

        string[] Files { get; }

        IFileTarget Target { get; }

        /// <summary>
        /// Fills Files and Target from the browser's selection and sets IsValid.
        /// </summary>
        void Prepare(Browser.ImageBrowser browser);
    }
}
