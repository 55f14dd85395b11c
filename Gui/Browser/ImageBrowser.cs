/*
 * Lists the folders and image files of one shell folder in a virtual list view, filtered by the
 * checked extensions and sorted with a ShellItemComparer. Every navigation path (folder combo,
 * parent button, activating a folder item, Navigate) ends in ReloadItems, which rebuilds
 * fileViewItems and sets VirtualListSize; RetrieveVirtualItem then serves rows on demand and
 * queues rows needing thumbnails to thumbnailRetriever, whose callback repaints the view. File
 * system changes are pushed into a Subject, throttled to 300 ms and marshalled back to the UI
 * thread only while the handle exists and watching is on. The folder path and the extension filter
 * are kept in Settings.Default.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Forms;
using GongSolutions.Shell;
using Mars.Common.Tools;
using Mars.quariVia.PhotoProcessor.Gui.Properties;
using Color = System.Drawing.Color;
using Convert = System.Convert;
using Directory = System.IO.Directory;
using EventArgs = System.EventArgs;
using Path = System.IO.Path;

namespace Mars.quariVia.PhotoProcessor.Gui.Browser
{
	public partial class ImageBrowser : UserControl, IFileBrowser
	{
		// @formatter:off

		#region Public properties
		
		public string Path
		{
			get { return cmbFolder.SelectedFolder.ToString(); }
			// Wraps the string in a new ShellItem; the binding made in the constructor restores
			// the saved path through this setter.
			set { cmbFolder.SelectedFolder = new ShellItem(value); }
		}

		public string AbsolutePath
		{
			// Path is parsed as a Uri, so it must be absolute or the Uri constructor throws;
			// GetFullPath turns the Uri's path part back into a local path.
			get { return System.IO.Path.GetFullPath(new Uri(Path).AbsolutePath); }
		}

		public FileViewItem SelectedItemForStatus
		{
			// Null when nothing is selected, otherwise the item of the last selected index.
			get { return GetCurrentStatusItem(); }
		}

		public bool ShowExtensions
		{
			get { return showExtensions; }
			// Items are updated in place only when the value actually changes.
			set { SetShowExtensions(value); }
		}

		public ContextMenuStrip FileViewContextMenu
		{
			get { return fileView.ContextMenuStrip; }
			set { fileView.ContextMenuStrip = value; }
		}

		public Size ImageSize
		{
			get { return imageList.ImageSize; }
			// A different size reloads every item, so cached images and thumbnails are rebuilt at
			// the new size.
			set { ChangeImageSize(value); }
		}

		public View ViewMode
		{
			get { return fileView.View; }
			set
			{
				fileView.View = value;
				// Widths are adjusted only in Details view; AutoResizeColumns returns early in
				// other views.
				AutoResizeColumns();
			}
		}
		#endregion

		#region Event handlers

		/// <summary>
		/// Empty delegates let the events be raised without null checks.
		/// </summary>
		public event EventHandler<EventArgs<string>>   PathDoubleClick = delegate { };
		public event EventHandler<FileOperationEventArgs> FileOperation  = delegate { };

		#endregion

		/// <summary>
		/// Only this constructor wires the lifecycle. Thumbnail retrieval starts once a handle
		/// exists, since results come back through BeginInvoke. On handle destruction watching is
		/// switched off under the reloadItems lock that InvokeReloadItems also takes, so a late
		/// throttled reload is not posted to a dead handle.
		/// </summary>
		public ImageBrowser(Size imageSize) : this()
		{
			imageList.ImageSize = imageSize;
			HandleCreated     += (s, e) => thumbnailRetriever.Start();
			HandleDestroyed   += (s, e) => { lock (reloadItems) fileSystemWatcher.EnableRaisingEvents = false; Stop(); };
			Load              += (s, e) => Navigate(cmbFolder.SelectedFolder);
			fileSystemWatcher.Created += (s, e) => RequestReload();
			fileSystemWatcher.Changed += (s, e) => RequestReload();
			fileSystemWatcher.Deleted += (s, e) => RequestReload();
			fileSystemWatcher.Renamed += (s, e) => RequestReload();
		}

		public ImageBrowser()
		{
			imageList = new ImageList {ColorDepth = ColorDepth.Depth32Bit};
			reloadItems = new Subject<Unit>();

			InitializeComponent();
			// Binds Path to the Path setting, so the last folder comes back on the next start.
			this.AddBinding(c => c.Path, Settings.Default, ds => ds.Path);
			
			cmbFolder.SelectedFolderChanged += SelectedFolderChanged;

			cmbFileName.Browser = this;
			cmbFileName.FileNameEntered += (s, e) => SelectFileByName(cmbFileName.Text);

			// Items are added in imageExtensions order, so a checked index in cmbExtensions is
			// also an index into imageExtensions; ApplyExtensionsFilter and LoadAllowedExtensions
			// depend on this.
			cmbExtensions.Items.AddRange(imageExtensions.ToObjectArray());
			// The filter is applied once when the drop-down closes, not on every check.
			cmbExtensions.DropDownClosed += (s, e) => ApplyExtensionsFilter();

			// Must follow the AddRange above, because it checks items by index.
			LoadAllowedExtensions();
			

			tooltip.SetToolTip(btnFolderUp, Resources.Main_BtnFolderUpTooltip);
			btnFolderUp.Click += (s, e) => NavigateToParentFolder();

			tooltip.SetToolTip(btnRefresh, Resources.Main_Refresh);
			btnRefresh.Click += (s, e) => ReloadItems();

			// The cache, the view and the thumbnail retriever all share this one ImageList.
			imageCache = new ImageCache(imageList);

			fileView.SmallImageList = imageList;
			fileView.LargeImageList = imageList;
			// In virtual mode rows come from RetrieveVirtualItem, and VirtualListSize must equal
			// fileViewItems.Count.
			fileView.VirtualMode    = true;
			
			fileView.VirtualItemsSelectionRangeChanged += VirtualItemsSelectionRangeChanged;
			fileView.SelectedIndexChanged              += SelectedIndexChanged;
			fileView.RetrieveVirtualItem               += RetrieveVirtualItem;
			fileView.ItemActivate                      += FileViewItemActivate;
			fileView.Back                              += (s, e) => NavigateToParentFolder();
			fileView.MouseEnter                        += FileViewMouseEnter;
			fileView.KeyPress                          += FileViewKeyPress;
			fileView.MouseDoubleClick                  += FileViewMouseDoubleClick;

			fileView.AllowDrop = true;
			fileView.DragEnter += fileView_DragEnter;
			fileView.ItemDrag += fileView_ItemDrag;
			fileView.DragOver += fileView_DragOver;
			fileView.DragDrop += fileView_DragDrop;

			thumbnailRetriever = new ThumbnailRetriever(imageList, a => BeginInvoke(a), ThumbnailsRetrieved);

			// Throttle passes a value on only after 300 ms without a new one, so a burst of
			// watcher events (say 50 copied files) gives one reload. It emits off the UI thread,
			// hence InvokeReloadItems.
			reloadItems.Throttle(TimeSpan.FromMilliseconds(300))
				.Subscribe(_ => InvokeReloadItems());
		}

		private void fileView_DragEnter(object sender, DragEventArgs e)
		{
			// Only file drops are accepted; anything else gets None.
			e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Scroll | DragDropEffects.Copy | DragDropEffects.Move : DragDropEffects.None;
		}

		private void fileView_ItemDrag(object sender, ItemDragEventArgs e)
		{
			// Virtual shell items have no file system path, so they are left out of the dragged
			// data.
			var itemPaths = SelectedItems.Where(s => s.IsFileSystem).Select(x => x.FileSystemPath);
			var data = new DataObject(DataFormats.FileDrop, itemPaths.ToArray());
			fileView.DoDragDrop(data, DragDropEffects.All);
		}

		private void fileView_DragOver(object sender, DragEventArgs e)
		{
			// 4 = SHIFT key
			var moveKey = (4 & e.KeyState) == 4;
			e.Effect = moveKey ? DragDropEffects.Move : DragDropEffects.Copy;
		}

		private void fileView_DragDrop(object sender, DragEventArgs e)
		{
			// The target is the folder under the cursor, otherwise the current folder. Dropping on
			// a file falls back to the current folder, and dropping on a non-file-system item does
			// nothing.
			var dest = "";
			var clientPoint = fileView.PointToClient(new Point(e.X, e.Y));
			ListViewItem item = fileView.GetItemAt(clientPoint.X, clientPoint.Y);

			if (item != null)
			{
				var idx      = item.Index;
				var fileItem = fileViewItems[idx];
				if (!fileItem.ShellItem.IsFileSystem) return;

				if (Directory.Exists(fileItem.ShellItem.FileSystemPath)) dest = fileItem.ShellItem.FileSystemPath;
			}
			if (dest == "") dest = cmbFolder.SelectedFolder.FileSystemPath;

			if(!Directory.Exists(dest)) return; //security
			var files = (string[])e.Data.GetData(DataFormats.FileDrop);
			// Handlers do the copy or move using the effect chosen in DragOver; the reload then
			// shows the result.
			FileOperation(this, new FileOperationEventArgs(files, dest, e.Effect));
			ReloadItems();
		}

		private void ThumbnailsRetrieved()
		{
			// The retriever may call back from another thread, so the repaint is marshalled to the
			// UI thread.
			Action a = () =>
			{
				fileView.Invalidate();
				AutoResizeColumns();
			};
			BeginInvoke(a);
		}

		private void AutoResizeColumns()
		{
			if (fileView.View != View.Details) return;

			// Starts at 1, so the first column keeps its width.
			for (int i = 1; i < fileView.Columns.Count; i++)
			{
				fileView.AutoResizeColumn(i, ColumnHeaderAutoResizeStyle.ColumnContent);
				fileView.AutoResizeColumn(i, ColumnHeaderAutoResizeStyle.HeaderSize);
			}

		}


		private void RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
		{
			var fileViewItem = fileViewItems[e.ItemIndex];
			e.Item = fileViewItem.ListViewItem;
			// The list view asks for the same index again and again while scrolling; Pending makes
			// sure each item is queued only once.
			if (!fileViewItem.NeedThumbnail || fileViewItem.Pending) return;
			fileViewItem.Pending = true;
			thumbnailRetriever.Enqueue(fileViewItem);
		}

		private void SelectedFolderChanged(object sender, EventArgs e)
		{
			ReloadItems();
			PathChanged(this, EventArgs.Empty);
		}

		private void ReloadItems()
		{
			// Watching stays off while the list is rebuilt, and InvokeReloadItems drops throttled
			// reloads while it is off.
			fileSystemWatcher.EnableRaisingEvents = false;

			Cursor = Cursors.WaitCursor;
			fileView.BeginUpdate();

			// Queued thumbnails and cached images belong to the previous listing, so they are
			// dropped before new items take their indices.
			thumbnailRetriever.Clear();
			fileView.SelectedIndices.Clear();
			imageCache.Reset();
			// ListView.Clear also removes the columns, so they are added again.
			fileView.Clear();
			ColumnsManager.AddColumns(fileView);

			fileViewItems = FilterItems(cmbFolder.SelectedFolder).Select(CreateFileViewItem).ToList();
			fileView.VirtualListSize = fileViewItems.Count;

			fileView.EndUpdate();
			Cursor = Cursors.Default;
			
			// Virtual folders are not watched; the watcher stays disabled for them.
			if (cmbFolder.SelectedFolder.IsFileSystem)
			{
				fileSystemWatcher.Path = cmbFolder.SelectedFolder.FileSystemPath;
				fileSystemWatcher.EnableRaisingEvents = true;
			}
		}

		private void ChangeImageSize(Size value)
		{
			if (imageList.ImageSize == value) return;
			imageList.ImageSize = value;
			ReloadItems();
		}

		public IEnumerable<ShellItem> FilterItems(IEnumerable<ShellItem> items)
		{
			IComparer<ShellItem> comparer = new ShellItemComparer();
			// Keeps folders, non-file-system items and files with an allowed extension, then sorts
			// them with the comparer.
			return items.Where(ImageFilter).OrderBy(e => e,comparer);
		}

		public void SelectAllItems()  
		{
			for (int i = 0; i < fileViewItems.Count; i++) fileView.SelectedIndices.Add(i);
		}

		#region Private fields
		// ReSharper disable once InconsistentNaming
		private static readonly List<string> imageExtensions = new List<string>(ImageFormatConverter.SourceExtensions);

		private readonly  ImageList imageList;
		private readonly  ImageCache imageCache;

		private List<FileViewItem>    fileViewItems;
		private readonly ThumbnailRetriever    thumbnailRetriever;
		private          bool          showExtensions;
		private          List<string>  allowedExtensions;
		// @formatter:on
		#endregion

		private FileViewItem CreateFileViewItem(ShellItem shellItem)
		{
			// Only items that need a thumbnail carry the file path the retriever loads from.
			var image = imageCache.GetImage(shellItem);
			FileViewItem item= image.needThumbnail
				? new FileViewItem(shellItem, image.imageIndex, shellItem.FileSystemPath)
				: new FileViewItem(shellItem, image.imageIndex);
			item.ShowExtension(showExtensions);
			ColumnsManager.InitColumnsValues(item);
			return item;
		}

		private void FileViewItemActivate(object sender, EventArgs e)
		{
			// Uses the first selected index, so activation is assumed to have a selection.
			var currentItem = fileViewItems[fileView.SelectedIndices[0]];
			if (currentItem.ShellItem.IsFolder) Navigate(currentItem.ShellItem);
		}

		private void NavigateToParentFolder()
		{
			if (cmbFolder.SelectedFolder.Parent != null) Navigate(cmbFolder.SelectedFolder.Parent);
		}

		private void Navigate(ShellItem folder)
		{
			cmbFolder.SelectedFolder = folder;
			SelectedFolderChanged(this, EventArgs.Empty);
		}

		private void SelectFileByName(String name)
		{
			// Finds the first item whose shown text equals the name, ignoring case, or -1 when
			// none matches.
			var index = fileViewItems.Where(item => item.ListViewItem.Text.Equals(name, StringComparison.InvariantCultureIgnoreCase))
				.Select(item => fileViewItems.IndexOf(item)).DefaultIfEmpty(-1).First();
			if (index < 0) return;
			fileView.EnsureVisible(index);
			fileView.SelectedIndices.Clear();
			fileViewItems[index].ListViewItem.Selected = true;
			fileView.FocusedItem = fileViewItems[index].ListViewItem;
			fileView.Focus();
		}

		private FileViewItem GetCurrentStatusItem()
		{
			// SelectedIndices yields boxed ints, so LastOrDefault returns null on an empty
			// selection.
			var index = fileView.SelectedIndices.Cast<object>().LastOrDefault();
			return index!=null?fileViewItems[(int) index]:null;
		}
		
		private void SelectedIndexChanged(object sender, EventArgs e)    { OnSelectionChanged(this, EventArgs.Empty); }
		private void VirtualItemsSelectionRangeChanged(object sender, ListViewVirtualItemsSelectionRangeChangedEventArgs e) { OnSelectionChanged(this, EventArgs.Empty); }
		private void FileViewMouseEnter(object sender, EventArgs e) { fileView.Focus(); }

		private void FileViewKeyPress(object sender, KeyPressEventArgs e)
		{
			var forbidden = System.IO.Path.GetInvalidFileNameChars().Concat(System.IO.Path.GetInvalidPathChars());

			// Characters that are invalid in names are ignored; any other key starts a name search
			// in cmbFileName, seeded with that character.
			if (forbidden.Contains(e.KeyChar)) return;

			cmbFileName.Text = e.KeyChar.ToString();
			cmbFileName.Focus();
			cmbFileName.AutoComplete();
		}

		private void FileViewMouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (fileView.FocusedItem == null) return;
			var item = fileViewItems[fileView.FocusedItem.Index];
			
			var path = item.ImagePath;
			PathDoubleClick(this, new EventArgs<string> { Data = path });
		}

		public event EventHandler PathChanged = delegate { };
		public event EventHandler SelectionChanged = delegate { };
		private void OnSelectionChanged(object sender, EventArgs e) { SelectionChanged(sender, e); }

		public void Navigate(string path) { Navigate(new ShellItem(path)); }
		/// <summary>
		/// Without a handle BeginInvoke cannot be used; HandleCreated starts the retriever later.
		/// </summary>
		public void Start() { if (IsHandleCreated) thumbnailRetriever.Start(); }
		public void Stop() { thumbnailRetriever.Stop(); }

		public ShellItem CurrentFolder
		{
			get { return cmbFolder.SelectedFolder; }
			// Unlike Navigate, this does not call SelectedFolderChanged itself; the reload depends
			// on cmbFolder raising its own event.
			set { cmbFolder.SelectedFolder = value; }
		}
		public ShellItem[] SelectedItems { get { return fileView.SelectedIndices.Cast<int>().Select(i => fileViewItems[i].ShellItem).ToArray(); } }


		private bool ImageFilter(ShellItem item)
		{
			// The null guard covers items with no path; "IMG.JPG" becomes ".jpg" before the
			// lookup.
			var ext = (System.IO.Path.GetExtension(item.FileSystemPath) ?? "").ToLowerInvariant();
			return !item.IsFileSystem || item.IsFolder || IsExtensionAllowed(ext);
		}

		private bool IsExtensionAllowed(string extension) { return allowedExtensions.Contains(extension); }

		private void ApplyExtensionsFilter()
		{
			// Checking items 0 and 2 gives imageExtensions[0] and imageExtensions[2].
			allowedExtensions = cmbExtensions.CheckedIndices.Select(index => imageExtensions[index]).ToList();
			SaveAllowedExtensions();
			ReloadItems();
		}

		private void LoadAllowedExtensions()
		{
			// With no saved filter, every extension is allowed and checked.
			var exts = Settings.Default.ExtensionsFilter ?? imageExtensions.ToArray();
			allowedExtensions = new List<string>(exts);
			var checkedIndices = allowedExtensions.Select(ext => imageExtensions.IndexOf(ext)).ToList();
			foreach (var index in checkedIndices) cmbExtensions.SetItemChecked(index, true);
		}

		private void SaveAllowedExtensions()
		{
			Settings.Default.ExtensionsFilter = allowedExtensions.ToArray();
			Settings.Default.Save();
		}


		private void SetShowExtensions(bool value)
		{
			if (showExtensions == value) return;
			showExtensions = value;
			fileView.BeginUpdate();
			// Only the display text changes, so no reload is needed.
			foreach (var fileViewItem in fileViewItems) fileViewItem.ShowExtension(showExtensions);
			fileView.EndUpdate();
		}

		private void RequestReload() { reloadItems.OnNext(Unit.Default); }

		// @formatter:off
		private readonly Subject<Unit> reloadItems;

		private void InvokeReloadItems()
		{
			Action a = ReloadItems;
			// The handle and the watcher flag are checked under the lock shared with
			// HandleDestroyed, so no reload is posted after destruction or while ReloadItems has
			// the watcher off.
			lock (reloadItems) if (IsHandleCreated && fileSystemWatcher.EnableRaisingEvents) fileView.BeginInvoke(a);
		}



	}
}
