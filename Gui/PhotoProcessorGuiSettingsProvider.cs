/*
 * Settings provider for this module, built with the same identifier that the module settings
 * report as ModuleId.
 */
using System.Configuration.Provider;
using System.Windows.Forms;
using Mars.Common.Profiles;

namespace Mars.quariVia.PhotoProcessor.Gui
{
   public class PhotoProcessorGuiSettingsProvider: CoreSettingsProvider
   {
	   public PhotoProcessorGuiSettingsProvider()
		   : base(PhotoProcessorGuiModuleAppSettings.ThisModuleId)
	   {
	   }
   }
}
