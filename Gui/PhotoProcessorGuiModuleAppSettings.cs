/*
 * Registers which Photo Processor settings a profile loads and saves, and turns the base class's
 * profile callbacks into static events. The constructor names fourteen Properties.Settings members
 * and hands them to AddConfigSettings. Each callback property returns a delegate that raises the
 * matching event with this instance as sender, so subscribers never need a reference to the
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Mars.Common.Profiles;
using Mars.quariVia.PhotoProcessor.Gui.Services;

namespace Mars.quariVia.PhotoProcessor.Gui
{
	public class PhotoProcessorGuiModuleAppSettings : ModuleAppSettings
	{
		internal const string ThisModuleId = "PhotoProcessor";
		/// <summary>
		/// Each event starts with an empty handler, so raising it never meets a null delegate even
		/// when nothing has subscribed.
		/// </summary>
		public static event EventHandler<Common.Tools.EventArgs<string>> ProfileChanged = (s, e) => { };
		public static event EventHandler<Common.Tools.EventArgs<string>> ProfileUpdated = (s, e) => { };
		public static event EventHandler ProfileSaving = (s, e) => { };
		public static event EventHandler LatestProfileModified = (s, e) => { };

		public PhotoProcessorGuiModuleAppSettings()
			: base()
		{
			// The lambdas yield the setting names, so a renamed setting changes this list at
			// compile time.
			var configNames = PropertiesFor<Properties.Settings>()
				.Property(s => s.Path)
				.Property(s => s.Destination)
				.Property(s => s.Overwrite)
				.Property(s => s.Remove)
				.Property(s => s.RemoveToRecycle)
				.Property(s => s.PlaceInSource)
				.Property(s => s.MoveUnprocessed)
				.Property(s => s.DestinationUnprocessed)
				.Property(s => s.DestinationFormat)
				.Property(s => s.ProcessSubfolders)
				.Property(s => s.ShowFileExtension)
				.Property(s => s.ExtensionsFilter)
				.Property(s => s.ExternalTools)
				.Property(s => s.ThumbnailSize)
				.GetNames();
			AddConfigSettings(configNames, SettingsType.LoadAndSave);
		}

		public override string ModuleId
		{
			get { return ThisModuleId; }
		}

		public override ApplicationSettingsBase ModuleSettings
		{
			get { return Properties.Settings.Default; }
		}

		/// <summary>
		/// Every get builds a new delegate; the profile name passed in becomes the event's Data.
		/// </summary>
		public override Action<string> ProfileChangedCallback
		{
			get
			{
				return name =>
				{
					ProfileChanged(this, new Common.Tools.EventArgs<string> { Data = name });
				};
			}
		}
		public override Action<string> ProfileUpdatedCallback
		{
			get
			{
				return name =>
				{
					ProfileUpdated(this, new Common.Tools.EventArgs<string> { Data = name });
				};
			}
		}
		public override Action ProfileSavingCallback
		{
			get
			{
				return () =>
				{
					ProfileSaving(this, EventArgs.Empty);
				};
			}
		}
		public override Action LatestProfileModifiedCallback
		{
			get
			{
				return () =>
				{
					LatestProfileModified(this, EventArgs.Empty);
				};
			}
		}
	}
}
