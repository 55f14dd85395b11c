using System.Globalization;
using System.Threading;

namespace Mars.Common
{
    /// <summary>
    /// The user interface's culture, for threads that work for it.
    /// </summary>
    public static class Languages
    {
        internal static CultureInfo Culture = CultureInfo.CurrentCulture;
        internal static CultureInfo UICulture = CultureInfo.CurrentUICulture;

        /// <summary>
        /// Gives the current thread the culture of the user interface's thread.
        /// </summary>
        public static void AdjustCurrentThreadCulture()
        {
            Thread.CurrentThread.CurrentCulture = Culture;
            Thread.CurrentThread.CurrentUICulture = UICulture;
        }
    }
}
