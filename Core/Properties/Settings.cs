using System.Configuration;
using Mars.Common.Profiles;

namespace Mars.quariVia.Core.Properties
{
    /// <summary>
    /// Core's settings, kept by <see cref="CoreModuleSettingsProvider"/>.
    /// </summary>
    [SettingsProvider(typeof(CoreModuleSettingsProvider))]
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string CameraName { get { return (string)this["CameraName"]; } set { this["CameraName"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowCaptureToTwainButton { get { return (bool)this["ShowCaptureToTwainButton"]; } set { this["ShowCaptureToTwainButton"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowCaptureToFileButton { get { return (bool)this["ShowCaptureToFileButton"]; } set { this["ShowCaptureToFileButton"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowCaptureToClipboardButton { get { return (bool)this["ShowCaptureToClipboardButton"]; } set { this["ShowCaptureToClipboardButton"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowProfileButton { get { return (bool)this["ShowProfileButton"]; } set { this["ShowProfileButton"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowCloseButton { get { return (bool)this["ShowCloseButton"]; } set { this["ShowCloseButton"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int ProcessingWindowMode { get { return (int)this["ProcessingWindowMode"]; } set { this["ProcessingWindowMode"] = value; } }

        /// <summary>JPEG compression in percent: the quality is 100 less this.</summary>
        [UserScopedSetting, DefaultSettingValue("10")]
        public int ImageCompression { get { return (int)this["ImageCompression"]; } set { this["ImageCompression"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool LimitImageSize { get { return (bool)this["LimitImageSize"]; } set { this["LimitImageSize"] = value; } }

        /// <summary>The largest result file, in KB.</summary>
        [UserScopedSetting, DefaultSettingValue("100")]
        public int ImageSizeLimit { get { return (int)this["ImageSizeLimit"]; } set { this["ImageSizeLimit"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SetImageResolution { get { return (bool)this["SetImageResolution"]; } set { this["SetImageResolution"] = value; } }

        [UserScopedSetting, DefaultSettingValue("300")]
        public int ImageResolution { get { return (int)this["ImageResolution"]; } set { this["ImageResolution"] = value; } }

        /// <summary>The profile last saved or loaded; empty when none.</summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string CurrentProfile { get { return (string)this["CurrentProfile"]; } set { this["CurrentProfile"] = value; } }

        /// <summary>The settings are locked (Admin > Block parameters).</summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool Locked { get { return (bool)this["Locked"]; } set { this["Locked"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool BlockOnExit { get { return (bool)this["BlockOnExit"]; } set { this["BlockOnExit"] = value; } }

        /// <summary>The admin password's SHA-256 hash; empty when none is set.</summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string AdminPassword { get { return (string)this["AdminPassword"]; } set { this["AdminPassword"] = value; } }

        /// <summary>Where error reports are written; empty: ErrorReports in the settings folder.</summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string ErrorReportFolder { get { return (string)this["ErrorReportFolder"]; } set { this["ErrorReportFolder"] = value; } }

        /// <summary>Where the newest version is read: a file beside the program or an http address on this machine.</summary>
        [UserScopedSetting, DefaultSettingValue("version.txt")]
        public string UpdateAddress { get { return (string)this["UpdateAddress"]; } set { this["UpdateAddress"] = value; } }
    }

    /// <summary>
    /// Keeps Core's settings in the "Core" file of the settings folder.
    /// </summary>
    public class CoreModuleSettingsProvider : CoreSettingsProvider
    {
        public const string ModuleId = "Core";

        public CoreModuleSettingsProvider()
            : base(ModuleId)
        {
        }
    }
}
