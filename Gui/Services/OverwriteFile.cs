namespace Mars.quariVia.PhotoProcessor.Gui.Services
{
    /// <summary>What to do when a result file exists (the order of the Files page's choices).</summary>
    public enum OverwriteFile
    {
        /// <summary>
        /// Stored as an int in Settings.Overwrite, so the order must not change.
        /// </summary>
        Query,
        Replace,
        Skip
    }
}
