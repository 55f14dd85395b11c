using System.Drawing;
using System.Resources;
using System.Runtime.CompilerServices;

namespace Mars.quariVia.Core.Properties
{
    /// <summary>Core's texts and images.</summary>
    public class Resources
    {
        /// <summary>
        /// One manager for the whole class, made on first use of the type.
        /// </summary>
        private static readonly ResourceManager Manager = new ResourceManager("Mars.quariVia.Core.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// Main_Close calls S() with no argument, so the key is "Main_Close"; a property must keep
        /// the name of its resource entry.
        /// </summary>
        private static string S([CallerMemberName] string name = null) => Manager.GetString(name);

        /// <summary>
        /// The cast throws if the entry is not a Bitmap.
        /// </summary>
        private static Bitmap I([CallerMemberName] string name = null) => (Bitmap)Manager.GetObject(name);

        /// <summary>
        /// Each read does a fresh lookup, in the UI culture current at that moment.
        /// </summary>
        public static string Main_MenuFile => S();
        public static string Main_MenuOptions => S();
        public static string Main_MenuProcessingSettings => S();
        public static string Main_ProcessingSettings => S();
        public static string Main_MenuExit => S();
        public static string Main_Capture => S();
        public static string Main_MenuAdmin => S();
        public static string Main_BlockParameters => S();
        public static string Main_BlockOnExit => S();
        public static string Main_Password => S();
        public static string Main_MenuUpdateProfile => S();
        public static string Main_MenuNewProfile => S();
        public static string ProfileManager => S();
        public static string Main_Help => S();
        public static string Main_SendErrorReport => S();
        public static string Main_CheckForUpdates => S();
        public static string Main_About => S();
        public static string Main_Profile => S();
        public static string Main_Close => S();
        public static string DestFormats_As_is => S();

        public static Bitmap AdminPasswordImage => I();
        public static Bitmap HelpImage => I();
    }
}
