/*
 * Implements the camera settings service with no behaviour: all four methods are empty, and
 * FormVisible exposes a subject this class never publishes to.
 */
using System;
using System.Reactive.Subjects;
using Mars.quariVia.Core;
using Mars.quariVia.Core.Services;

namespace Mars.quariVia.PhotoProcessor.Gui
{
	class CameraSettingsUI : ICameraSettingsUI, IService
	{
		private readonly Subject<bool> formVisible = new Subject<bool>();

		public IObservable<bool> FormVisible { get { return formVisible; } }

		public void Show() { }
		public void Close() { }
		public void SetLocked(bool locked) { }
		public void SetVisible(bool visible) { }
	}
}
