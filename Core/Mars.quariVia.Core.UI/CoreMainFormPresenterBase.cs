/*
 * Builds the main form's content through abstract steps that a derived presenter supplies, then
 * wires the form's events and the capture state. MainForm, ModulesSettings and the service
 * factories must be set before Initialize runs. Initialize fills the menu, main panel and command
 * buttons, then calls Start; settings are applied on Load and saved on FormClosed. The isCapturing
 * subject is the shared state: each new value reruns ApplyLock, and UpdateInterface enables
 * commands only while no capture runs. Each capture command makes a new destination and hands it
 * to CaptureImage.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Windows.Forms;
using Mars.Common.Controls;
using Mars.Common.Profiles;
using Mars.quariVia.Core.CaptureDestinations;
using Mars.quariVia.Core.Options;
using Mars.quariVia.Core.Help;
using Mars.quariVia.Core.Processing;
using CoreSettings = Mars.quariVia.Core.Properties.Settings;

namespace Mars.quariVia.Core.UI
{
    /// <summary>
    /// Builds and drives the main form: its menu, main panel, command buttons and capture commands.
    /// </summary>
    public abstract partial class CoreMainFormPresenterBase
    {
        protected MainForm mainForm;
        protected List<MenuItemAdapter> menuItems;
        protected CommandsPanel commandsPanel;
        /// <summary>
        /// BehaviorSubject keeps its latest value, so UpdateInterface can read Value at any time;
        /// it starts false, so commands begin enabled.
        /// </summary>
        protected readonly BehaviorSubject<bool> isCapturing = new BehaviorSubject<bool>(false);

        protected MenuItemAdapter miOptions, miProcessingSettings, miCaptureToTwain, miCaptureToFile, miCaptureToClipboard;
        protected MenuItemAdapter miAdminLockSettings, miLockOnExit, miAdminPassword, miUpdateProfile, miNewProfile, miProfileManager;
        protected CommandButton btnCaptureToTwain, btnCaptureToFile, btnCaptureToClipboard, btnProcessingSettings, btnSelectProfile, btnClose;

        public MainForm MainForm
        {
            get { return mainForm; }
            set { mainForm = value; }
        }

        public IScheduler UIScheduler { get; set; }

        public Func<IOptionsService> OptionsServiceFactory { get; set; }

        public IEnumerable<ModuleAppSettings> ModulesSettings { get; set; }

        public Func<IHelpService> HelpServiceFactory { get; set; }

        public Func<IUpdaterService> UpdaterServiceFactory { get; set; }

        public Func<IAboutService> AboutServiceFactory { get; set; }

        /// <summary>
        /// True when the program was started by a TWAIN client.
        /// </summary>
        protected bool IsTwainMode
        {
            // Reads static state set before the form exists, so every presenter sees the same
            // mode; a null path means an ordinary run.
            get { return TwainCaptureDestination.TransferFile != null; }
        }

        protected abstract bool IsCaptureEnabled { get; }

        /// <summary>
        /// Fills the main form and starts; the form applies the settings when it loads and saves them when it closes.
        /// </summary>
        public void Initialize()
        {
            BuildMainMenu();
            mainForm.MainPanel.Controls.Add(CreateMainPanel());
            commandsPanel = mainForm.CommandsPanel;
            commandsPanel.AddButtons(GetButtons());
            // Runs only after GetButtons' buttons are in the commands panel.
            FixCaptureButtonsText();
            // Settings and button states are applied when the form first loads, which is after
            // Start has run and Initialize has returned.
            mainForm.Load += (s, e) =>
            {
                ApplySettings();
                UpdateInterface();
            };
            Start();
            mainForm.FormClosed += (s, e) => SaveSettings();
            // A BehaviorSubject hands its current value to each new subscriber, so this calls
            // ApplyLock once at once and again on every change of capture state.
            isCapturing.Subscribe(capturing => ApplyLock());
        }

        /// <summary>
        /// Enables the commands that fit the current state.
        /// </summary>
        public void UpdateInterface()
        {
            // While a capture runs (Value true) this passes false and disables the commands;
            // ApplyLock then runs on top of that result.
            UpdateInterface(!isCapturing.Value);
            ApplyLock();
        }

        protected abstract Control CreateMainPanel();

        protected abstract void BuildMainMenu();

        protected abstract List<ButtonInfo> GetButtons();

        protected abstract void FixCaptureButtonsText();

        protected abstract void Start();

        protected abstract void CompactModeChanged();

        protected abstract void UpdateInterface(bool enable);

        protected abstract void CaptureImage(ICaptureDestination destination);

        protected abstract void OnCaptureBefore();

        protected abstract void OnCaptureAfter();

        protected virtual void ApplySettings()
        {
            mainForm.Text = Mars.Common.AppInfo.ProductName;
        }

        protected virtual void OnOptionsClick(object sender, EventArgs e)
        {
            // The factory is called on each click, so each click shows whatever instance it
            // returns.
            OptionsServiceFactory().Show();
        }

        /// <summary>
        /// The options dialog with every page, the processing pages among them.
        /// </summary>
        protected void ShowProcessingSettings()
        {
            OptionsServiceFactory().Show();
        }

        protected void OnExitClick(object sender, EventArgs e)
        {
            CloseMainForm();
        }

        protected void CloseMainForm()
        {
            mainForm.Close();
        }

        protected void CaptureToTwain()
        {
            // Each capture gets a new destination object; none is kept between captures.
            CaptureImage(new TwainCaptureDestination());
        }

        protected void CaptureToFile()
        {
            CaptureImage(new FileCaptureDestination());
        }

        protected void CaptureToClipboard()
        {
            CaptureImage(new ClipboardCaptureDestination());
        }

        /// <summary>
        /// Processes to the TWAIN client in TWAIN mode, else to files.
        /// </summary>
        protected void CaptureInCurrentMode()
        {
            // With "--twain FILE" on the command line the transfer file is set, so this goes to
            // the TWAIN client; without it, to a file.
            if (IsTwainMode)
                CaptureToTwain();
            else
                CaptureToFile();
        }

        private void SaveSettings()
        {
            // Locked is set before the loop so that, when Core's settings are among
            // ModulesSettings, this save writes it and the next start begins locked.
            if (CoreSettings.Default.BlockOnExit)
                CoreSettings.Default.Locked = true;
            // Saves each module's ApplicationSettingsBase in turn; ModulesSettings must be set, as
            // the loop reads it without a check.
            foreach (var module in ModulesSettings)
                module.ModuleSettings.Save();
        }
    }
}
