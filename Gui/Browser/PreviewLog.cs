/*
 * Provides one process-wide preview log, picked once from the application registry key: a
 * recording log if EnablePreviewLog parses as true, otherwise a log that ignores every call. The
 * recording log queues timestamped entries from any thread. Export then writes one text line per
 * entry and saves any attached image as a JPEG beside the output file. IsEnabled tells callers
 * whether anything is recorded.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;

using Mars.Common;

namespace Mars.quariVia.PhotoProcessor.Gui.Browser
{
	public class PreviewLog
	{
		const string EnablePreviewLogKeyName = "EnablePreviewLog";
		
		public static IPreviewLog Instance { get { return instance.Value; } }

		/// <summary>
		/// Lazy runs the factory once, on first access, so a later change to the registry value has
		/// no effect in the running process.
		/// </summary>
		static readonly Lazy<IPreviewLog> instance = new Lazy<IPreviewLog>(PreviewLogFactory);
		
		public static bool IsEnabled { get { return Instance is PreviewLogImpl; } }

		static IPreviewLog PreviewLogFactory()
		{
			using (var key = AppInfo.OpenAppRegKey()) {
				if (key != null) {
					var valueString = key.GetValue(EnablePreviewLogKeyName) as string;
					bool value;
					// Only a string value that parses as a bool counts, so a numeric value or text
					// such as "1" falls through to the null log.
					if (valueString != null && bool.TryParse(valueString, out value)) {
						if (value) {
							return new PreviewLogImpl();
						}
					}
				}
			}
			return new NullPreviewLog();
		}
		
		class PreviewLogImpl : IPreviewLog
		{
			/// <summary>
			/// The ConcurrentQueue behind it returns entries in the order they were added.
			/// </summary>
			readonly BlockingCollection<LogEntry> entries = new BlockingCollection<LogEntry>(new ConcurrentQueue<LogEntry>());

			public void IconAddedToCache(string key, int index, Icon icon)
			{
				var entry = new LogEntry("Icon added to cache", key, index, icon.ToBitmap());
				entries.Add(entry);
			}

			public void ImageAddedToCache(string key, int index, Image image)
			{
				var entry = new LogEntry("Image added to cache", key, index, image);
				entries.Add(entry);
			}

			public void ThumbnailCached(string key, int index, Image image)
			{
				var entry = new LogEntry("Image thumbnail cached", key, index, image);
				entries.Add(entry);
			}

			public void ThumbnailRejected(string key, int index, Image image, int rejectedIndex)
			{
				var message = string.Format("WARN: Image thumbnail rejected index: {0}", rejectedIndex);
				var entry = new LogEntry(message, key, index, image);
				entries.Add(entry);
			}

			public void Warning(string format, params object[] args)
			{
				// The prefix is joined before formatting, so placeholders in format still bind to
				// args.
				var message = string.Format("WARN: " + format, args);
				var entry = new LogEntry(message);
				entries.Add(entry);
			}

			public void Info(string format, params object[] args)
			{
				var message = string.Format(format, args);
				var entry = new LogEntry(message);
				entries.Add(entry);
			}

			public void Export(string fileName)
			{
				using(var writer = File.CreateText(fileName)) {
					var path = Path.GetDirectoryName(fileName);
					// Export removes each entry as it writes it, so a second export only holds
					// entries added since the first.
					while (entries.Count > 0) {
						var entry = entries.Take();
						entry.WriteTo(writer);
						entry.SaveImage(path);
					}
				}
			}

			class LogEntry
			{
				readonly string message;
				readonly string key;
				readonly int index;
				readonly Image image;
				
				public LogEntry(string message)
				{
					this.message = message;
				}

				public LogEntry(string message, string key, int index, Image image)
					: this(message)
				{
					this.key = key;
					this.index = index;
					this.image = image;
				}

				public void WriteTo(TextWriter writer)
				{
					// An entry without a key writes only the timestamp and message. A keyed entry
					// adds the index padded to four digits (7 prints as 0007) and then the key.
					var text = key == null
					           	? string.Format("{0:O} {1}", timestamp, message)
					           	: string.Format("{0:O} {1} {2:D4} {3}", timestamp, message, index, key);
					writer.WriteLine(text);
				}

				public void SaveImage(string directory)
				{
					if (image == null) {
						return;
					}
					// The name combines the entry time, down to ten-millionths of a second, with
					// the padded index, so index 7 ends in _0007.jpg.
					var fileName = string.Format("{0:yyyyMMdd-HHmmssfffffffzz}_{1:D4}.jpg", timestamp, index);
					var path = Path.Combine(directory, fileName);
					image.Save(path, System.Drawing.Imaging.ImageFormat.Jpeg);
				}
				
				readonly DateTime timestamp = DateTime.Now;
			}
		}

		class NullPreviewLog : IPreviewLog
		{
			public void IconAddedToCache(string key, int index, Icon icon)
			{
			}

			public void ImageAddedToCache(string key, int index, Image image)
			{
			}

			public void ThumbnailCached(string key, int index, Image image)
			{
			}

			public void ThumbnailRejected(string key, int index, Image image, int rejectedIndex)
			{
			}

			public void Warning(string format, params object[] args)
			{
			}

			public void Info(string format, params object[] args)
			{
			}

			public void Export(string fileName)
			{
			}
		}
	}
}
