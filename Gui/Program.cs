/*
 * Entry point that starts the application base with no device type, supplies the Photo Processor
 * GUI module and adds this module's settings to the base list.
 */
using System.Collections.Generic;
using Mars.Common;
using Mars.quariVia.Core;
using Mars.quariVia.PhotoProcessor.Gui.Properties;
using Mars.Common.Profiles;

namespace Mars.quariVia.PhotoProcessor.Gui
{
	public class Program: QuariviaApplication<CameraList, ApplicationController>
	{
		private const string ProductName = "ID Photo Processor";

		public Program()
			: base(DeviceType.None, ProductName)
		{
		}

		/// <summary>
		/// Windows Forms and its dialogs need a single-threaded apartment on the main thread.
		/// </summary>
		[System.STAThread]
		public static void Main(string[] args)
		{
			new Program().Run(args);
		}

		protected override QuariviaModule<CameraList, ApplicationController> CreateGuiModule()
		{
			return new PhotoProcessorGuiModule(GetAppInfo());
		}

		protected override ModuleAppSettings[] GetModulesSettings()
		{
			// The base settings are copied first, and this module's settings are appended after
			// them.
			var list = new List<ModuleAppSettings>(base.GetModulesSettings())
			{
				new PhotoProcessorGuiModuleAppSettings(),
			};
			return list.ToArray();
		}

		protected override byte GetAppCode()
		{
			return 9;
		}
	}
}
