/*
 * Names six of Core's processing output settings to the profile system, to be loaded and saved
 * with profiles, and gives Core's settings object and module id.
 */
using System.Configuration;
using Mars.Common.Profiles;

namespace Mars.quariVia.Core
{
    /// <summary>
    /// Core's settings as profiles see them: the processing output settings.
    /// </summary>
    public class CoreModuleAppSettings : ModuleAppSettings
    {
        public CoreModuleAppSettings()
        {
            // Names come from lambdas, so renaming a property keeps this list in step.
            var names = PropertiesFor<Properties.Settings>()
                .Property(s => s.ProcessingWindowMode)
                .Property(s => s.ImageCompression)
                .Property(s => s.LimitImageSize)
                .Property(s => s.ImageSizeLimit)
                .Property(s => s.SetImageResolution)
                .Property(s => s.ImageResolution)
                .GetNames();
            AddConfigSettings(names, SettingsType.LoadAndSave);
        }

        public override string ModuleId
        {
            // The same constant the settings provider passes to its base.
            get { return Properties.CoreModuleSettingsProvider.ModuleId; }
        }

        public override ApplicationSettingsBase ModuleSettings
        {
            get { return Properties.Settings.Default; }
        }
    }
}
