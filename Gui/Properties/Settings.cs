/*
 * Declares the Gui's user-scoped settings over ApplicationSettingsBase: each property reads and
 * writes the indexer under its own name, casting to its type, with defaults given as text and
 * converted on first read. Loading and saving go through PhotoProcessorGuiSettingsProvider.
 */
using System.Configuration;
using System.Drawing;

namespace Mars.quariVia.PhotoProcessor.Gui.Properties
{
    /// <summary>The Gui's settings, kept by <see cref="PhotoProcessorGuiSettingsProvider"/>.</summary>
    [SettingsProvider(typeof(PhotoProcessorGuiSettingsProvider))]
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// One shared instance, wrapped by Synchronized so its members can be used from several
        /// threads.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The string in each indexer must equal the property name; a mismatch throws when the
        /// property is read.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string Path { get { return (string)this["Path"]; } set { this["Path"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string Destination { get { return (string)this["Destination"]; } set { this["Destination"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int Overwrite { get { return (int)this["Overwrite"]; } set { this["Overwrite"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool Remove { get { return (bool)this["Remove"]; } set { this["Remove"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool RemoveToRecycle { get { return (bool)this["RemoveToRecycle"]; } set { this["RemoveToRecycle"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool PlaceInSource { get { return (bool)this["PlaceInSource"]; } set { this["PlaceInSource"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MoveUnprocessed { get { return (bool)this["MoveUnprocessed"]; } set { this["MoveUnprocessed"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DestinationUnprocessed { get { return (string)this["DestinationUnprocessed"]; } set { this["DestinationUnprocessed"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int DestinationFormat { get { return (int)this["DestinationFormat"]; } set { this["DestinationFormat"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ProcessSubfolders { get { return (bool)this["ProcessSubfolders"]; } set { this["ProcessSubfolders"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowFileExtension { get { return (bool)this["ShowFileExtension"]; } set { this["ShowFileExtension"] = value; } }

        /// <summary>
        /// No default is declared, so the value can be null until one is saved; readers must handle
        /// that.
        /// </summary>
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Xml)]
        public string[] ExtensionsFilter { get { return (string[])this["ExtensionsFilter"]; } set { this["ExtensionsFilter"] = value; } }

        /// <summary>
        /// Stored as XML, so ExternalTool must be serializable by XmlSerializer: public, with a
        /// parameterless constructor and public read/write properties.
        /// </summary>
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Xml)]
        public Services.ExternalTool[] ExternalTools { get { return (Services.ExternalTool[])this["ExternalTools"]; } set { this["ExternalTools"] = value; } }

        /// <summary>
        /// The text "0, 0" is converted to a Size of 0 by 0, equal to Size.Empty.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0, 0")]
        public Size ThumbnailSize { get { return (Size)this["ThumbnailSize"]; } set { this["ThumbnailSize"] = value; } }
    }
}
