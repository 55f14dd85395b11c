/*
 * Shows one info message with the assembly's product and title, the version, and whether
 * protection is in demo mode.
 */
using System.Reflection;
using Mars.quariVia.Core;
using Mars.quariVia.Core.Help;
using Mars.quariVia.Core.Protection;
using Mars.quariVia.Core.Services;

namespace Mars.quariVia.PhotoProcessor.Gui.Services
{
    /// <summary>
    /// Tells the product, title and version from AssemblyInfo and the licence state.
    /// </summary>
    public class AboutService : IAboutService
    {
        private readonly ApplicationInformation appInfo;
        private readonly IMessagingService messaging;

        public AboutService(ApplicationInformation appInfo, IMessagingService messaging)
        {
            this.appInfo = appInfo;
            this.messaging = messaging;
        }

        public void Show()
        {
            // Both attributes must be present on the assembly: GetCustomAttribute returns null
            // when one is missing, and the property read would then throw.
            var product = appInfo.Assembly.GetCustomAttribute<AssemblyProductAttribute>().Product;
            var title = appInfo.Assembly.GetCustomAttribute<AssemblyTitleAttribute>().Title;
            // The \n separators give three lines, a blank line, then the licence line.
            messaging.Info(string.Format("{0}\n{1}\nVersion {2}\n\nLicence: {3}", product, title, appInfo.Version,
                ProtectionStatus.DemoMode ? "demo mode (no licence)" : "licensed"));
        }
    }
}
