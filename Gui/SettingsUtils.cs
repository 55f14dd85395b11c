using Mars.quariVia.PhotoProcessor.Gui.Properties;

namespace Mars.quariVia.PhotoProcessor.Gui
{
    /// <summary>Answers drawn from the Gui's settings.</summary>
    public static class SettingsUtils
    {
        /// <summary>Where the files of the folder <paramref name="path"/> go when processed.</summary>
        public static string GetDestinationDirectory(string path)
        {
            // Returns Destination as stored, even when empty, unless PlaceInSource is set.
            return Settings.Default.PlaceInSource ? path : Settings.Default.Destination;
        }
    }
}
