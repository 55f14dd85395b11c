/*
 * Exposes the Gui's strings and images as static properties, each looking its own name up in the
 * embedded resources on every access.
 */
using System.Drawing;
using System.Resources;
using System.Runtime.CompilerServices;

namespace Mars.quariVia.PhotoProcessor.Gui.Properties
{
    /// <summary>The Gui's texts and images (Resources.resx).</summary>
    public class Resources
    {
        /// <summary>
        /// The base name is the type's full name, so the resources must be embedded as
        /// Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.
        /// </summary>
        private static readonly ResourceManager Manager = new ResourceManager(typeof(Resources).FullName, typeof(Resources).Assembly);

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so Main_Refresh looks up the key
        /// "Main_Refresh"; renaming a property changes its key, and a missing key yields null.
        /// </summary>
        private static string S([CallerMemberName] string name = null) => Manager.GetString(name);

        /// <summary>
        /// Returns the raw object; the image properties cast it, so a resource of another type
        /// throws InvalidCastException.
        /// </summary>
        private static object O([CallerMemberName] string name = null) => Manager.GetObject(name);

        public static string CanceledReport => S();
        public static string ConfirmCancel => S();
        public static string ConfirmFileOverwrite => S();
        public static string DestinationNotFound => S();
        public static string FileProcessingError => S();
        public static string Main_BtnFolderUpTooltip => S();
        public static string Main_DetailsView => S();
        public static string Main_Explorer => S();
        public static string Main_IconsView => S();
        public static string Main_ListView => S();
        public static string Main_MenuActions => S();
        public static string Main_MenuProperties => S();
        public static string Main_Process => S();
        public static string Main_ProcessToClipboard => S();
        public static string Main_ProcessToFile => S();
        public static string Main_ProcessToTwain => S();
        public static string Main_Refresh => S();
        public static string Main_SelectAll => S();
        public static string NothingToProcess => S();
        public static string ProcessingError => S();
        public static string ProgressFileCount => S();
        public static string SelectExactlyOneImage => S();
        public static string SuccessReport => S();
        public static string Thumbnails_Large => S();
        public static string Thumbnails_Medium => S();
        public static string Thumbnails_Small => S();
        public static string UnprocessedDestinationNotFound => S();
        public static Bitmap Folder => (Bitmap)O();
        public static Bitmap InaccessiblePicture => (Bitmap)O();
        public static Bitmap Picture => (Bitmap)O();
        public static Bitmap Refresh => (Bitmap)O();
        public static Icon IDPhotoProcessor3 => (Icon)O();
    }
}
