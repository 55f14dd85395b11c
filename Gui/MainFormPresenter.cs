/*
 * Presents a photo browser as the main window and drives processing of the selected images from
 * it. CreateMainPanel builds the ImageBrowser, BuildMainMenu and GetButtons build the menus and
 * command buttons, and CreateContextMenu builds the context menu; the menu, button and
 * context-menu items are kept in fields so UpdateInterface can enable them together. Browser
 * events flow back here to persist the path and thumbnail size, refresh the info bar, run external
 * tools and perform drag-and-drop copies or moves. A capture starts in CaptureImage, which
 * disables the UI and hands the selection to CapturingService; the UI is re-enabled when the
 * Completed stream, subscribed in Start, reports back on the UI scheduler. CreateMainPanel,
 * BuildMainMenu and GetButtons must all run before UpdateInterface, ApplySettings or any handler,
 * because those dereference the fields they fill.
 */
namespace Mars.quariVia.PhotoProcessor.Gui
{
   using System;
   using System.Collections.Generic;
   using System.Drawing;
   using System.Linq;
   using System.Reactive.Linq;
   using System.Windows.Forms;

   using Mars.Common.Controls;
   using Mars.Common.Core;
   using Mars.Common.Tools;
   using Mars.Common.Options;
   using Mars.quariVia.Core.Options;
   using Mars.quariVia.Core.Processing;
   using Mars.quariVia.Core.UI;
   using Mars.quariVia.PhotoProcessor.Gui.Browser;
   using Mars.quariVia.PhotoProcessor.Gui.Parameters;
   using Mars.quariVia.PhotoProcessor.Gui.Services;

   /// <summary>
   /// Main Form presenter.
   /// </summary>
   public class MainFormPresenter : CoreMainFormPresenterBase
   {
      #region Constants and Fields

      /// <summary>
      /// The file browser built in CreateMainPanel; it stays null until then, and almost every
      /// other member here reads it.
      /// </summary>
      private ImageBrowser browser;

      /// <summary>
      /// Top-level Actions menu; it has no fixed items, and its dropdown is rebuilt from the
      /// external tools every time it opens.
      /// </summary>
      private MenuItemAdapter menuActions;
      /// <summary>
      /// Actions menu item (on the context menu)
      /// </summary>
      private MenuItemAdapter contextMenuActions;
      /// <summary>
      /// Capture to TWAIN menu item (on the context menu).
      /// </summary>
      private MenuItemAdapter cmiCaptureToTwain;
      /// <summary>
      /// Capture to file menu item (on the context menu).
      /// </summary>
      private MenuItemAdapter cmiCaptureToFile;
      /// <summary>
      /// Capture to clipboard menu item (on the context menu).
      /// </summary>
      private MenuItemAdapter cmiCaptureToClipboard;

      /// <summary>
      /// Show properties.
      /// </summary>
      private MenuItemAdapter cmiShowProperties;

      /// <summary>
      ///  Small Icons menu item.
      /// </summary>
      private MenuItemAdapter miSmallIcons;

      /// <summary>
      ///  Medium Icons menu item.
      /// </summary>
      private MenuItemAdapter miMediumIcons;

      /// <summary>
      ///  Large Icons menu item.
      /// </summary>
      private MenuItemAdapter miLargeIcons;

      /// <summary>
      ///  Icons view menu item.
      /// </summary>
      private MenuItemAdapter miViewIcons;

      /// <summary>
      ///  List view menu item.
      /// </summary>
      private MenuItemAdapter miViewList;

      /// <summary>
      ///  Details view menu item.
      /// </summary>
      private MenuItemAdapter miViewDetails;
      #endregion

      /// <summary>
      /// Gets a value indicating whether IsCaptureEnabled.
      /// </summary>
      protected override bool IsCaptureEnabled
      {
         // Always false; here the capture commands are enabled or disabled by UpdateInterface
         // according to the current selection instead.
         get { return false; }
      }

      private bool HasSelectedSources
      {
         // True when at least one selected item is a file-system item; an empty selection gives
         // false. It gates capture, external tools and double-click processing.
         get { return browser.SelectedItems.Any(e => e.IsFileSystem); }
      }

      #region Properties

      /// <summary>
      /// Gets or sets CapturingService.
      /// </summary>
      public ICapturingService CapturingService { get; set; }

      /// <summary>
      /// Gets or sets InfoBarUpdater.
      /// </summary>
      public Lazy<ProcessorInfoUpdater> InfoBarUpdater { get; set; }

      /// <summary>
      /// Gets or sets CaptureParametersFactory.
      /// </summary>
      public CaptureParametersFactory CaptureParametersFactory { get; set; }

      /// <summary>
      /// Gets or sets ExternalToolsService.
      /// </summary>
      public IExternalToolsService ExternalToolsService { get; set; }

      /// <summary>
      /// Gets or sets FileSystemService.
      /// </summary>
      public IFileSystemService FileSystemService { get; set; }

      #endregion

      /// <summary>
      /// Create main panel.
      /// </summary>
      /// <returns>Main panel form.</returns>
      protected override Control CreateMainPanel()
      {
         // The initial thumbnail size comes from settings, with Medium used when no size is
         // stored.
         this.browser = new ImageBrowser(ReadImageSizeSettings()) { Dock = DockStyle.Fill };
         this.browser.PathChanged += (s, e) => this.PathChanged();
         // Two handlers subscribe to SelectionChanged and run in subscription order, so command
         // states are refreshed before the info bar.
         this.browser.SelectionChanged += (s, e) => this.UpdateInterface();
         this.browser.SelectionChanged += (s, e) => this.UpdateSelectedImageInfo();
         this.browser.PathDoubleClick += this.PathDoubleClick;
         // Drag-and-drop copies and moves inside the browser are routed to OnFileOperation.
         this.browser.FileOperation += this.OnFileOperation;

         this.browser.FileViewContextMenu = this.CreateContextMenu();
         // This handler is added after the one CreateContextMenu attached, so the Actions submenu
         // is rebuilt before the empty-selection check can cancel the opening.
         this.browser.FileViewContextMenu.Opening += this.FileViewContextMenu_Opening;

         return this.browser;
      }

      /// <summary>
      /// Build main menu.
      /// </summary>
      protected override void BuildMainMenu()
      {
         // CreateMainMenuItems fills menuItems, so it has to run before the list is turned into
         // tool strip items.
         this.CreateMainMenuItems();
         this.mainForm.MainMenu.Items.AddRange(this.menuItems.Select(x => x.GetToolStripItem()).ToArray());
      }

      /// <summary>
      /// Create items for tge minmenu.
      /// </summary>
      private void CreateMainMenuItems()
      {
         // Menu File
         var menuFile = new MenuItemAdapter(Core.Properties.Resources.Main_MenuFile);
         {
            // miOptions and miProcessingSettings are kept so UpdateInterface can disable them
            // while a capture runs.
            menuFile.Items.Add(this.miOptions = new MenuItemAdapter(Core.Properties.Resources.Main_MenuOptions, Click: OnOptionsClick) { ShortcutKeys = Keys.O | Keys.Alt });

            menuFile.Items.Add(this.miProcessingSettings = new MenuItemAdapter(Core.Properties.Resources.Main_MenuProcessingSettings, Click: (s, e) => this.ShowProcessingSettings()));

            menuFile.Items.Add(new MenuItemSeparator());

            menuFile.Items.Add(new MenuItemAdapter(Core.Properties.Resources.Main_MenuExit, Click: this.OnExitClick) { ShortcutKeys = Keys.X | Keys.Alt });
         }

         // Menu Explorer
         var explorer = new MenuItemAdapter(Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Main_Explorer);
         {
            explorer.Items.Add(new MenuItemAdapter(Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Main_SelectAll, Click: (s, e) => this.SelectAll()) { ShortcutKeys = Keys.A | Keys.Control });

            explorer.Items.Add(new MenuItemSeparator());

            // Each size item calls SetImageSize, which then moves the check mark to whichever of
            // the three matches the browser.
            explorer.Items.Add(this.miSmallIcons = new MenuItemAdapter(Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Thumbnails_Small, Click: (s, e) => this.SetImageSize(ThumbnailSize.Small)));
            explorer.Items.Add(this.miMediumIcons = new MenuItemAdapter(Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Thumbnails_Medium, Click: (s, e) => this.SetImageSize(ThumbnailSize.Medium)));
            explorer.Items.Add(this.miLargeIcons = new MenuItemAdapter(Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Thumbnails_Large, Click: (s, e) => this.SetImageSize(ThumbnailSize.Large)));

            explorer.Items.Add(new MenuItemSeparator());

            // The view items call SetViewMode, which keeps exactly the matching item checked.
            explorer.Items.Add(this.miViewIcons = new MenuItemAdapter(Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Main_IconsView, Click: (s, e) => this.SetViewMode(View.LargeIcon)));
            explorer.Items.Add(this.miViewList = new MenuItemAdapter(Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Main_ListView, Click: (s, e) => this.SetViewMode(View.List)));
            explorer.Items.Add(this.miViewDetails = new MenuItemAdapter(Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Main_DetailsView, Click: (s, e) => this.SetViewMode(View.Details)));
         }

         // Actions
         this.menuActions = new MenuItemAdapter(Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Main_MenuActions);
         // The cast requires the adapter to produce a ToolStripMenuItem; hooking DropDownOpening
         // means the tool list and its enabled state reflect the selection at the moment the menu
         // opens.
         var actionsMenuItem = (ToolStripMenuItem)this.menuActions.GetToolStripItem();
         actionsMenuItem.DropDownOpening += (s, e) => this.FillActionsMenu(this.menuActions);

         // Capture
         var capture = new MenuItemAdapter(Core.Properties.Resources.Main_Capture);
         {
            // These capture items repeat the F4, F5 and F6 shortcuts of the context-menu copies;
            // UpdateInterface keeps both sets in step.
            capture.Items.Add(this.miCaptureToTwain = new MenuItemAdapter(Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Main_ProcessToTwain, Click: (s, e) => this.CaptureToTwain()) { ShortcutKeys = Keys.F4 });

            capture.Items.Add(this.miCaptureToFile = new MenuItemAdapter(Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Main_ProcessToFile, Click: (s, e) => this.CaptureToFile()) { ShortcutKeys = Keys.F5 });

            capture.Items.Add(this.miCaptureToClipboard = new MenuItemAdapter(Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Main_ProcessToClipboard, Click: (s, e) => this.CaptureToClipboard()) { ShortcutKeys = Keys.F6 });

         }

         // Menu Admin
         var adminMenu = new MenuItemAdapter(Core.Properties.Resources.Main_MenuAdmin) { Alignment = ToolStripItemAlignment.Right };
         {
            // The lock, lock-on-exit, password and profile items are stored in fields so other
            // code can reach them.
            adminMenu.Items.Add(miAdminLockSettings = new MenuItemAdapter(Core.Properties.Resources.Main_BlockParameters, Click: (s, e) => this.ToggleLockedMode()));
            adminMenu.Items.Add(miLockOnExit = new MenuItemAdapter(Core.Properties.Resources.Main_BlockOnExit, Click: (s, e) => this.ToggleBlockOnExit()));
            adminMenu.Items.Add(miAdminPassword = new MenuItemAdapter(Core.Properties.Resources.Main_Password, Click: (s, e) => this.ChangePassword(), Image: Core.Properties.Resources.AdminPasswordImage));
            adminMenu.Items.Add(new MenuItemSeparator());

            adminMenu.Items.Add(this.miUpdateProfile = new MenuItemAdapter(
               Core.Properties.Resources.Main_MenuUpdateProfile,
               Click: (s, e) => this.UpdateProfile()));

            adminMenu.Items.Add(this.miNewProfile = new MenuItemAdapter(
               Core.Properties.Resources.Main_MenuNewProfile,
               Click: (s, e) => this.NewProfile()));

            adminMenu.Items.Add(this.miProfileManager = new MenuItemAdapter(
               Core.Properties.Resources.ProfileManager,
               Click: (s, e) => this.ShowProfileManager()));
         }

         // Menu Help
         var helpMenu = new MenuItemAdapter(Image: Core.Properties.Resources.HelpImage)
         {
            ContextMenuText = Core.Properties.Resources.Main_Help,
            Alignment = ToolStripItemAlignment.Right,
            ImageAlign = System.Drawing.ContentAlignment.MiddleCenter,
            TextImageRelation = TextImageRelation.TextBeforeImage
         };
         {
            // Each help item asks its factory for a fresh service on every click.
            helpMenu.Items.Add(new MenuItemAdapter(Core.Properties.Resources.Main_Help, Click: (s, e) => this.HelpServiceFactory().ShowHelpContent()) { ShortcutKeys = Keys.F1 });

            helpMenu.Items.Add(new MenuItemAdapter(Core.Properties.Resources.Main_SendErrorReport, Click: (s, e) => this.HelpServiceFactory().SendErrorReport()));

            helpMenu.Items.Add(new MenuItemSeparator());

            helpMenu.Items.Add(new MenuItemAdapter(Core.Properties.Resources.Main_CheckForUpdates, Click: (s, e) => this.UpdaterServiceFactory().CheckUpdate(false)));

            helpMenu.Items.Add(new MenuItemAdapter(Core.Properties.Resources.Main_About, Click: (s, e) => this.AboutServiceFactory().Show()));
         }

         // List order is the order on the menu strip; the right-aligned items (Admin, the
         // separator and Help) are placed at the right edge.
         this.menuItems = new List<MenuItemAdapter>
            {
               menuFile,
               explorer,
               this.menuActions,
               capture,
               adminMenu,
               new MenuItemSeparator() { Alignment = ToolStripItemAlignment.Right },
               helpMenu
            };
      }

      /// <summary>
      /// Fills actions menu items.
      /// </summary>
      /// <param name="menuItemAdapter">
      ///  Actions menu item.
      /// </param>
      private void FillActionsMenu(MenuItemAdapter menuItemAdapter)
      {
         // Shared by the main-menu Actions item and the context-menu Actions item, each passing
         // its own adapter.
         var actionsMenuItem = (ToolStripMenuItem)menuItemAdapter.GetToolStripItem();

         // The dropdown is cleared first because this runs on every opening; without it the tools
         // would be appended again each time.
         actionsMenuItem.DropDownItems.Clear();

         // One item per configured tool, each click handler capturing its own tool; Enabled is
         // evaluated once, when the menu is built, so it reflects the selection at opening time.
         // An empty tool list leaves an empty dropdown.
         var actionMenuItems = from externalTool in ExternalToolsService.Tools
                               select new ToolStripMenuItem(
                                  text: externalTool.Title,
                                  image: null,
                                  onClick: (s, args) => this.ExecuteExternalTool(externalTool)) { Enabled = this.HasSelectedSources };

         // ToArray forces the query, creating the items here rather than later.
         actionsMenuItem.DropDownItems.AddRange(actionMenuItems.ToArray());
      }

      /// <summary>
      /// Create context menu.
      /// </summary>
      /// <returns>
      /// Context menu.
      /// </returns>
      private ContextMenuStrip CreateContextMenu()
      {
         // Process To Twain
         var menuItems = new List<MenuItemAdapter>();

         // The context menu has its own adapters for the three capture commands, separate from the
         // main-menu ones, so each needs enabling on its own.
         menuItems.Add(this.cmiCaptureToTwain = new MenuItemAdapter(Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Main_ProcessToTwain, Click: (s, e) => this.CaptureToTwain()) { ShortcutKeys = Keys.F4 });

         // Process To File
         menuItems.Add(this.cmiCaptureToFile = new MenuItemAdapter(Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Main_ProcessToFile, Click: (s, e) => this.CaptureToFile()) { ShortcutKeys = Keys.F5 });

         // Process to clipboard
         menuItems.Add(this.cmiCaptureToClipboard = new MenuItemAdapter(Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Main_ProcessToClipboard, Click: (s, e) => this.CaptureToClipboard()) { ShortcutKeys = Keys.F6 });

         menuItems.Add(new MenuItemSeparator());

         // Menu Actions
         this.contextMenuActions = new MenuItemAdapter(Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Main_MenuActions);
         menuItems.Add(this.contextMenuActions);

         menuItems.Add(new MenuItemSeparator());

         // Show properties
         menuItems.Add(this.cmiShowProperties = new MenuItemAdapter(Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Main_MenuProperties, Click: (s, e) => this.ShowItemProperties()));

         var contextMenu = new ContextMenuStrip();
         // Registered before the browser's Opening handler in CreateMainPanel, so the submenu is
         // rebuilt even when that handler then cancels the opening.
         contextMenu.Opening += (s, e) => this.FillActionsMenu(this.contextMenuActions);
         // The Properties item is the last entry, reached through cmiShowProperties so its enabled
         // state can change per opening.
         contextMenu.Items.AddRange(menuItems.Select(e => e.GetToolStripItem()).ToArray());

         return contextMenu;
      }

      /// <summary>
      /// Execute external tool.
      /// </summary>
      /// <param name="externalTool">
      /// The external tool.
      /// </param>
      private void ExecuteExternalTool(ExternalTool externalTool)
      {
         // The sources are collected from the browser at click time, not when the menu was built.
         var selectedSources = SelectedFiles.Collect(this.browser);
         try
         {
            // Any exception from the tool is caught below and is not rethrown, so a failing tool
            // does not end the handler with an error.
            this.ExternalToolsService.Execute(externalTool, selectedSources);
         }
         catch (Exception ex)
         {
            // The message puts the tool title, a blank line and the exception message together,
            // for example "Resize\n\nAccess denied".
            this.MessagingService.Exclamation(externalTool.Title + "\n\n" + ex.Message);
         }
      }

      /// <summary>
      /// Getter for the main form buttons.
      /// </summary>
      /// <returns>
      /// Main form buttons.
      /// </returns>
      protected override List<ButtonInfo> GetButtons()
      {
         // Each registerMethod stores the created button in a field and, for most buttons, binds
         // Visible to a user setting; a visibility change re-lays out the command panel.
         var buttons = new List<ButtonInfo>
            {
               new ButtonInfo(
                  text: Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Main_ProcessToTwain,
                  click: (s, e) => this.CaptureToTwain(),
                  registerMethod: button =>
                  {
                     this.btnCaptureToTwain = button;
                     this.btnCaptureToTwain.AddBinding(c => c.Visible, Core.Properties.Settings.Default, ds => ds.ShowCaptureToTwainButton);
                     this.btnCaptureToTwain.VisibleChanged += (s, e) => this.commandsPanel.RepositionButtons();
                     // The capture buttons also refresh their captions, because
                     // FixCaptureButtonsText depends on which of them are visible.
                     this.btnCaptureToTwain.VisibleChanged += (s, e) => this.FixCaptureButtonsText();
                  }),

               new ButtonInfo(
                  text: Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Main_ProcessToFile,
                  click: (s, e) => this.CaptureToFile(),
                  registerMethod: button =>
                  {
                     this.btnCaptureToFile = button;
                     this.btnCaptureToFile.AddBinding(c => c.Visible, Core.Properties.Settings.Default, ds => ds.ShowCaptureToFileButton);
                     this.btnCaptureToFile.VisibleChanged += (s, e) => this.commandsPanel.RepositionButtons();
                     this.btnCaptureToFile.VisibleChanged += (s, e) => this.FixCaptureButtonsText();
                  }),

               new ButtonInfo(
                  text: Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Main_ProcessToClipboard,
                  click: (s, e) => this.CaptureToClipboard(),
                  registerMethod: button =>
                  {
                     this.btnCaptureToClipboard = button;
                     this.btnCaptureToClipboard.AddBinding(c => c.Visible, Core.Properties.Settings.Default, ds => ds.ShowCaptureToClipboardButton);
                     this.btnCaptureToClipboard.VisibleChanged += (s, e) => this.commandsPanel.RepositionButtons();
                     this.btnCaptureToClipboard.VisibleChanged += (s, e) => this.FixCaptureButtonsText();
                  }),

               new ButtonInfo(
                  text: Core.Properties.Resources.Main_ProcessingSettings,
                  click: (s, e) => this.ShowProcessingSettings(),
                  registerMethod: button => 
                  { 
                     // This button gets no visibility binding or VisibleChanged handler, unlike
                     // the others in the list.
                     this.btnProcessingSettings = button; 
                  }),

               new ButtonInfo(
                  text: Core.Properties.Resources.Main_Profile,
                  click: (s, e) => this.ShowSelectProfileMenu(),
                  registerMethod: button =>
                  {
                     this.btnSelectProfile = button;
                     this.btnSelectProfile.AddBinding(c => c.Visible, Core.Properties.Settings.Default, ds => ds.ShowProfileButton);
                     this.btnSelectProfile.VisibleChanged += (s, e) => this.commandsPanel.RepositionButtons();
                  }),

               new ButtonInfo(
                  text: Core.Properties.Resources.Main_Close,
                  click: (s, e) => this.CloseMainForm(),
                  registerMethod: button =>
                  {
                     // The Close button's visibility follows the ShowCloseButton setting.
                     this.btnClose = button;
                     this.btnClose.AddBinding(c => c.Visible, Core.Properties.Settings.Default, ds => ds.ShowCloseButton);
                     this.btnClose.VisibleChanged += (s, e) => this.commandsPanel.RepositionButtons();
                  })
            };

         return buttons;
      }

      /// <summary>
      /// Fixes text on capture buttons depending on the visibility options.
      /// </summary>
      protected override void FixCaptureButtonsText()
      {
         // When only one of the TWAIN and File buttons is visible it gets the generic Process
         // caption; for example, TWAIN visible and File hidden gives TWAIN the Main_Process text,
         // while both visible keeps each specific caption. A hidden button's text is left
         // unchanged, and the Clipboard button is never touched here.
         if (this.btnCaptureToTwain.Visible)
         {
            this.btnCaptureToTwain.HeaderText =
               this.btnCaptureToFile.Visible
                  ? Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Main_ProcessToTwain
                  : Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Main_Process;

         }

         if (this.btnCaptureToFile.Visible)
         {
            this.btnCaptureToFile.HeaderText =
               this.btnCaptureToTwain.Visible
                  ? Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Main_ProcessToFile
                  : Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Main_Process;
         }
      }

      protected override void ApplySettings()
      {
         // Base settings are applied first; the browser-specific settings below follow.
         base.ApplySettings();

         this.UpdateShowExtensions();
         // Re-reading the stored size also syncs the thumbnail-size check marks.
         this.SetImageSize(ReadImageSizeSettings());
         // Passing the browser's own view mode changes nothing in the browser but refreshes the
         // view check marks.
         this.SetViewMode(this.browser.ViewMode);
         // Opens the folder last stored by PathChanged.
         this.browser.Navigate(Mars.quariVia.PhotoProcessor.Gui.Properties.Settings.Default.Path);
      }

      private static Size ReadImageSizeSettings()
      {
         var result = Mars.quariVia.PhotoProcessor.Gui.Properties.Settings.Default.ThumbnailSize;
         // A stored size of 0×0 counts as unset and falls back to Medium.
         if (result.IsEmpty)
         {
            result = ThumbnailSize.Medium;
         }

         return result;
      }

      protected override void Start()
      {
         // Completions are observed on the UI scheduler because CapturingCompleted updates
         // controls and the browser.
         this.CapturingService.Completed.ObserveOn(this.UIScheduler).Subscribe(this.CapturingCompleted);
      }

      protected override void OnOptionsClick(object sender, System.EventArgs e)
      {
         IOptionsService os = this.OptionsServiceFactory();
         // The file options page is left out of this dialog.
         os.ExcludePages(page => page is FileOptionsPage);
         os.Show();
         // Free-space info and the extension display are refreshed after the dialog, since those
         // options may have changed.
         this.UpdateFreeSpaceInfo();
         this.UpdateShowExtensions();
      }

      /// <summary>
      /// Intentionally empty.
      /// </summary>
      protected override void CompactModeChanged()
      {
         // PhotoProcessor does not have compact mode.
      }

      protected override void UpdateInterface(bool enable)
      {
         // Capture needs both the enable flag and a file-system selection; for example, with
         // enable true, one file selected and IsTwainMode false, File and Clipboard are enabled
         // while TWAIN stays disabled.
         bool enableCapture = enable && this.HasSelectedSources;

         // Each chained assignment sets the context-menu item, the button and the main-menu item
         // for the same command together.
         this.cmiCaptureToTwain.Enabled = this.btnCaptureToTwain.Enabled = this.miCaptureToTwain.Enabled = enableCapture && this.IsTwainMode;
         this.cmiCaptureToFile.Enabled = this.btnCaptureToFile.Enabled = this.miCaptureToFile.Enabled = enableCapture;
         this.cmiCaptureToClipboard.Enabled = this.btnCaptureToClipboard.Enabled = this.miCaptureToClipboard.Enabled = enableCapture;

         // Profile, processing settings and options follow only the enable flag, not the
         // selection.
         this.btnSelectProfile.Enabled = enable;

         this.btnProcessingSettings.Enabled = this.miProcessingSettings.Enabled = enable;
         this.miOptions.Enabled = enable;
      }

      private void PathChanged()
      {
         // Persisting the path lets ApplySettings navigate back to it.
         Mars.quariVia.PhotoProcessor.Gui.Properties.Settings.Default.Path = this.browser.Path;
         // The new folder may lie on another drive, so free space is recomputed.
         this.UpdateFreeSpaceInfo();
      }

      private void PathDoubleClick(object sender, EventArgs<string> e)
      {
         // Double-click only processes when file-system items are selected, and uses the current
         // capture mode.
         if (this.HasSelectedSources)
         {
            this.CaptureInCurrentMode();
         }
      }

      private void UpdateSelectedImageInfo()
      {
         // The lazy updater is created on the first selection change that reaches here.
         this.InfoBarUpdater.Value.Update(this.browser.SelectedItemForStatus);
      }

      private void UpdateFreeSpaceInfo()
      {
         // Free space is reported for the destination directory SettingsUtils derives from the
         // browser path, not for the browsed folder itself.
         string path = SettingsUtils.GetDestinationDirectory(this.browser.AbsolutePath);
         this.InfoBarUpdater.Value.UpdateFreeSpace(path);
      }

      private void UpdateShowExtensions()
      {
         this.browser.ShowExtensions = Mars.quariVia.PhotoProcessor.Gui.Properties.Settings.Default.ShowFileExtension;
      }

      private void SelectAll()
      {
         this.browser.SelectAllItems();
      }

      private void FileViewContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
      {
         // An empty selection cancels the menu entirely.
         e.Cancel = !this.browser.SelectedItems.Any();
         // Properties is offered only for exactly one selected item, which keeps Single in
         // ShowItemProperties from throwing when reached through this menu.
         this.cmiShowProperties.Enabled = this.browser.SelectedItems.Count() == 1;
      }

      private void ShowItemProperties()
      {
         // Single throws unless exactly one item is selected.
         Win32.ShowFileProperties(this.browser.SelectedItems.Single().FileSystemPath);
      }

      private void SetImageSize(Size imageSize)
      {
         this.browser.ImageSize = imageSize;
         // The check marks compare against the size read back from the browser, not the argument,
         // so they match what the browser holds; a size matching none of the three leaves all
         // unchecked.
         this.miSmallIcons.Checked = this.browser.ImageSize == ThumbnailSize.Small;
         this.miMediumIcons.Checked = this.browser.ImageSize == ThumbnailSize.Medium;
         this.miLargeIcons.Checked = this.browser.ImageSize == ThumbnailSize.Large;

         // The size is persisted immediately, so ReadImageSizeSettings returns it later.
         Mars.quariVia.PhotoProcessor.Gui.Properties.Settings.Default.ThumbnailSize = this.browser.ImageSize;
      }

      private void SetViewMode(View mode)
      {
         // Unlike the image size, the view mode is not written to settings here.
         this.browser.ViewMode = mode;
         this.miViewIcons.Checked = this.browser.ViewMode == View.LargeIcon;
         this.miViewList.Checked = this.browser.ViewMode == View.List;
         this.miViewDetails.Checked = this.browser.ViewMode == View.Details;
      }

      private void OnFileOperation(object sender, FileOperationEventArgs e)
      {
         FileOperation fileOperation;
         // Only Copy and Move are mapped; any other effect, such as Link or None, throws
         // InvalidOperationException naming the effect.
         switch (e.Operation)
         {
            case DragDropEffects.Copy:
               fileOperation = FileOperation.Copy;
               break;

            case DragDropEffects.Move:
               fileOperation = FileOperation.Move;
               break;

            default:
               string msg = string.Format("Invalid file operation: {0}", Enum.GetName(typeof(DragDropEffects), e.Operation));
               throw new InvalidOperationException(msg);
         }

         // The mapped operation, the dragged files and the drop target go to the file system
         // service.
         this.FileSystemService.DoFileOperation(e.Files, e.Target, fileOperation);
      }

      /// <summary>
      /// Capture image.
      /// </summary>
      /// <param name="destination">
      /// The destination.
      /// </param>
      protected override void CaptureImage(ICaptureDestination destination)
      {
         // isOk records whether work was handed to the capturing service; when it was, the UI is
         // restored later by CapturingCompleted, and otherwise the finally block restores it here.
         bool isOk = false;
         try
         {
            this.OnCaptureBefore();

            ICaptureParameters parameters = this.PrepareCaptureParameters(destination);

            // Invalid parameters, for instance when the user cancels a destination choice, end the
            // capture; the finally block then re-enables the UI.
            if (!parameters.IsValid)
            {
               return;
            }

            // Set just before the call, so the finally block leaves restoring the UI to the
            // completion handler.
            isOk = true;
            this.CapturingService.Capture(parameters.Files, parameters.Target);
         }
         finally
         {
            if (!isOk)
            {
               this.OnCaptureAfter();
            }
         }
      }

      private ICaptureParameters PrepareCaptureParameters(ICaptureDestination destination)
      {
         // The factory picks a parameter object for the destination, and Prepare fills it from the
         // browser's current selection.
         ICaptureParameters result = this.CaptureParametersFactory.Create(destination);
         result.Prepare(this.browser);

         return result;
      }

      private void CapturingCompleted(bool success)
      {
         // The success flag is ignored; the UI is restored whether or not the capture succeeded.
         this.OnCaptureAfter();
      }

      /// <summary>
      /// Method to be called before start capture operation.
      /// </summary>
      protected override void OnCaptureBefore()
      {
         // The capturing state is announced first, then the commands are disabled and browser
         // activity is stopped for the duration of the capture.
         this.isCapturing.OnNext(true);
         this.UpdateInterface(false);

         this.browser.Stop();
      }

      /// <summary>
      /// Method to be called after capture operation.
      /// </summary>
      protected override void OnCaptureAfter()
      {
         // Undoes OnCaptureBefore in reverse order, so the capturing flag clears only after the
         // browser and commands are back.
         this.browser.Start();
         this.UpdateInterface(true);

         this.isCapturing.OnNext(false);
      }
   }
}
