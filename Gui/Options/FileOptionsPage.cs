/*
 * Binds output and file-placement options to WinForms controls, using two settings stores: the
 * aliased Core Settings for quality, size limit and resolution, and the Gui Properties.Settings
 * for destination, overwrite, removal, placement, unprocessed files and output format. The
 * constructor builds the controls, wires handlers that enable dependent controls only while their
 * checkbox or radio choice allows them, and fills the format list. LoadFromSettings copies stored
 * values into the controls. SaveToSettings copies them back and then mirrors the resolution choice
 * into the registry. Reset restores control defaults without touching either settings store.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mars.Common;
using Mars.Common.Options;
using Microsoft.Win32;
using Settings = Mars.quariVia.Core.Properties.Settings;

namespace Mars.quariVia.PhotoProcessor.Gui.Options
{
    public class FileOptionsPage : UserControl, IOptionPage
    {
        private System.ComponentModel.IContainer components;
        private GroupBox groupBox2;
        private Button btnUnprocessedDestination;
        private TextBox txtUnprocessedDestination;
        private CheckBox chkUnprocessedDestination;
        private ComboBox cmbDestFormat;
        private Label label2;
        private RadioButton btnPlaceInOther;
        private RadioButton btnPlaceInSource;
        private Button btnDestination;
        private TextBox txtDestination;
        private GroupBox groupBox3;
        private CheckBox chkRemoveToRecycle;
        private CheckBox chkRemove;
        private Label label1;
        private ComboBox cmbOverwrite;
        private Label lblCaption;
        private NumericUpDown udResolution;
        private CheckBox cbSetResolution;
        private Label label7;
        private NumericUpDown udSizeLimit;
        private CheckBox cbSizeLimit;
        private Label label5;
        private ComboBox cbQuality;
        private Label label6;

        /// <summary>
        /// InitializeComponent must run first because every handler below refers to the controls it
        /// creates.
        /// </summary>
        public FileOptionsPage()
        {   
            InitializeComponent();

            cbSizeLimit.CheckedChanged += (s, e) => udSizeLimit.Enabled = cbSizeLimit.Checked;
            cbSetResolution.CheckedChanged += (s, e) => udResolution.Enabled = cbSetResolution.Checked;
            btnPlaceInSource.CheckedChanged += (s, e) => PlaceInSource = btnPlaceInSource.Checked;
            btnPlaceInOther.CheckedChanged += (s, e) => ResultPlacementChanged();
            chkRemove.CheckedChanged += (s, e) => chkRemoveToRecycle.Enabled = chkRemove.Checked;
            chkUnprocessedDestination.CheckedChanged += (s, e) => MoveUnprocessed = chkUnprocessedDestination.Checked;
            btnDestination.Click += (s, e) => SelectDestination();
            btnUnprocessedDestination.Click += (s, e) => SelectUnprocessedDestination();

            InitDestFormats();
        }

        public string Caption
        {
            get { return lblCaption.Text; }
        }

        public Control Control
        {
            get { return this; }
        }

        public int Index
        {
            get { return 10; }
        }
        
        public void LoadFromSettings()
        {
            FillComboQuality();
            cbQuality.SelectedIndex    = GetSelectedQuality();
            // The chained assignment sets Checked first and then copies the same value to Enabled,
            // so the number box matches the checkbox even if CheckedChanged did not fire.
            udSizeLimit.Enabled        = cbSizeLimit.Checked = Settings.Default.LimitImageSize;
            // NumericUpDown throws ArgumentOutOfRangeException for a Value outside its range, so
            // the stored limit must lie between 1 and 4194304, as set in InitializeComponent.
            udSizeLimit.Value          = Settings.Default.ImageSizeLimit;
            udResolution.Enabled       = cbSetResolution.Checked = Settings.Default.SetImageResolution;
            // A stored resolution of 1 or less is shown as 300; larger values must not exceed the
            // control maximum of 10000.
            udResolution.Value         = Settings.Default.ImageResolution > 1 ? Settings.Default.ImageResolution : 300;
            
            txtDestination.Text = Properties.Settings.Default.Destination;
            // Overwrite is an index into the three resource strings added to cmbOverwrite, so it
            // must be 0, 1 or 2.
            cmbOverwrite.SelectedIndex = Properties.Settings.Default.Overwrite;
            chkRemove.Checked = Properties.Settings.Default.Remove;
            chkRemoveToRecycle.Checked = Properties.Settings.Default.RemoveToRecycle;
            // Going through the property rather than the radio buttons also updates the removal
            // checkboxes and destination controls.
            PlaceInSource = Properties.Settings.Default.PlaceInSource;
            MoveUnprocessed = Properties.Settings.Default.MoveUnprocessed;
            txtUnprocessedDestination.Text = Properties.Settings.Default.DestinationUnprocessed;
            // Index 0 is the as-is entry added by InitDestFormats; index n maps to
            // DestExtensions[n-1].
            cmbDestFormat.SelectedIndex = Properties.Settings.Default.DestinationFormat;
        }

        // Clumsy, but quality ratio should be inverted
        private struct QualityComboItem
        {
            public int Value { get; set; }
            /// <summary>
            /// The combo box displays each item through ToString, so Value 85 appears as "85%".
            /// </summary>
            public override string ToString()
            {
                return string.Format("{0}%", Value);
            }
        }

        /// <summary>
        /// Adds twelve levels from 100 down to 10; the setting stores compression, which is 100
        /// minus the level.
        /// </summary>
        void FillComboQuality()
        {
            // 1-<value>
            var levels = new[] { 100, 95, 90, 85, 80, 70, 60, 50, 40, 30, 20, 10};

            Array.ForEach(levels, x => cbQuality.Items.Add(new QualityComboItem { Value = x }));
        }

        /// <summary>
        /// Finds the level equal to 100 minus the stored ImageCompression: a compression of 15
        /// matches 85 at index 3. A value with no matching level, such as 12, falls back to index 0
        /// (100%).
        /// </summary>
        int GetSelectedQuality()
        {
            for (var i = 0; i < cbQuality.Items.Count; i++)
            {
                if (((QualityComboItem)cbQuality.Items[i]).Value == (100 - Settings.Default.ImageCompression))
                {
                    return i;
                }
            }
            return 0;
        }

        void InitDestFormats()
        {
            var destFormats = new List<string> { Core.Properties.Resources.DestFormats_As_is };
            destFormats.AddRange(ImageFormatConverter.DestExtensions);

            cmbDestFormat.Items.AddRange(destFormats.ToArray());
        }

        /// <summary>
        /// CheckedChanged fires only on a real change, so the btnPlaceInSource handler calling back
        /// into this setter stops after one round. When the user picks btnPlaceInOther, the group
        /// unchecks btnPlaceInSource, and its handler calls this setter with false.
        /// </summary>
        public bool PlaceInSource
        {
            get { return btnPlaceInSource.Checked; }
            set
            {
                btnPlaceInSource.Checked = value;
                btnPlaceInOther.Checked = !value;
                chkRemove.Enabled = !value;
                chkRemoveToRecycle.Enabled = !value;
                ResultPlacementChanged();
            }
        }

        /// <summary>
        /// The checkbox handler calls this setter, so ticking the box by hand also enables the path
        /// box and browse button.
        /// </summary>
        public bool MoveUnprocessed
        {
            get { return chkUnprocessedDestination.Checked; }
            set {                
                chkUnprocessedDestination.Checked = value;
                txtUnprocessedDestination.Enabled = value;
                btnUnprocessedDestination.Enabled = value;
            }
        }

        void ResultPlacementChanged()
        {
            txtDestination.Enabled = !PlaceInSource;
            btnDestination.Enabled = !PlaceInSource;
            chkRemove.Enabled = !PlaceInSource;
        }

        void SelectDestination()
        {
            // The dialog opens at the current path, and only an OK result replaces the text.
            var dialog = new FolderBrowserDialog { SelectedPath = txtDestination.Text };
            if (dialog.ShowDialog() == DialogResult.OK) {
                txtDestination.Text = dialog.SelectedPath;
            }
        }

        void SelectUnprocessedDestination()
        {
            var dialog = new FolderBrowserDialog { SelectedPath = txtUnprocessedDestination.Text };
            if (dialog.ShowDialog() == DialogResult.OK) {
                txtUnprocessedDestination.Text = dialog.SelectedPath;
            }
        }

        public void SaveToSettings()
        {
            // SelectedItem is boxed, so it is unboxed through a nullable. With nothing selected,
            // the fallback has Value 0, which stores compression 100.
            var quality = cbQuality.SelectedItem as QualityComboItem? ?? new QualityComboItem();
            Settings.Default.ImageCompression = 100 - quality.Value;
            Settings.Default.LimitImageSize = cbSizeLimit.Checked;
            Settings.Default.ImageSizeLimit = (int)udSizeLimit.Value;
            Settings.Default.SetImageResolution = cbSetResolution.Checked;
            Settings.Default.ImageResolution = (int)udResolution.Value;

            // This must run after the Core values are assigned, because it reads
            // SetImageResolution and ImageResolution back from Settings.Default.
            UpdateResolutionOverrideInRegistry();

            Properties.Settings.Default.Destination = txtDestination.Text;
            Properties.Settings.Default.Overwrite = cmbOverwrite.SelectedIndex;
            Properties.Settings.Default.Remove = chkRemove.Checked;
            Properties.Settings.Default.RemoveToRecycle = chkRemoveToRecycle.Checked;
            Properties.Settings.Default.PlaceInSource = PlaceInSource;
            Properties.Settings.Default.MoveUnprocessed = MoveUnprocessed;
            Properties.Settings.Default.DestinationUnprocessed = txtUnprocessedDestination.Text;
            Properties.Settings.Default.DestinationFormat = cmbDestFormat.SelectedIndex;
        }        

        /// <summary>
        /// Keeps ForceDPI under the product key in step with the resolution option: it is written
        /// when the option is on and removed when it is off; passing false to DeleteValue makes a
        /// missing value no error.
        /// </summary>
        private void UpdateResolutionOverrideInRegistry()
        {
            using (var key = AppInfo.OpenProductRegKey())
            {
                if (Settings.Default.SetImageResolution)
                {
                    key.SetValue("ForceDPI", Settings.Default.ImageResolution);
                }
                else
                {
                    key.DeleteValue("ForceDPI", false);
                }
            }
        }

        /// <summary>
        /// Only the controls change; nothing is stored until SaveToSettings runs.
        /// </summary>
        public void Reset()
        {
            cbQuality.SelectedIndex = 0;
            cbSizeLimit.Checked = false;
            udSizeLimit.Enabled = false;
            udSizeLimit.Text = "";
            cbSetResolution.Checked = false;
            udResolution.Enabled = false;
            udResolution.Text = "";
            txtDestination.Text = "";
            cmbOverwrite.SelectedIndex = 0;
            chkRemove.Checked = false;
            chkRemoveToRecycle.Checked = true;
            PlaceInSource = true;
            MoveUnprocessed = false;
            txtUnprocessedDestination.Text = "";
            cmbDestFormat.SelectedIndex = 0;
        }

        public string ErrorText
        {
            get { return String.Empty; }
        }

        public string ApplyAfterRestartText
        {
            get { return String.Empty; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Text, positions and sizes come from the resource file via ApplyResources. The code sets
        /// only ranges, drop-down styles, the three overwrite entries and btnPlaceInSource as the
        /// initially checked choice.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(FileOptionsPage));
            groupBox2 = new GroupBox();
            lblCaption = new Label();
            btnUnprocessedDestination = new Button();
            txtUnprocessedDestination = new TextBox();
            chkUnprocessedDestination = new CheckBox();
            cmbDestFormat = new ComboBox();
            label2 = new Label();
            btnPlaceInOther = new RadioButton();
            btnPlaceInSource = new RadioButton();
            btnDestination = new Button();
            txtDestination = new TextBox();
            groupBox3 = new GroupBox();
            udResolution = new NumericUpDown();
            cbSetResolution = new CheckBox();
            label7 = new Label();
            udSizeLimit = new NumericUpDown();
            cbSizeLimit = new CheckBox();
            label5 = new Label();
            cbQuality = new ComboBox();
            label6 = new Label();
            chkRemoveToRecycle = new CheckBox();
            chkRemove = new CheckBox();
            label1 = new Label();
            cmbOverwrite = new ComboBox();
            groupBox2.SuspendLayout();
            groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)udResolution).BeginInit();
            ((System.ComponentModel.ISupportInitialize)udSizeLimit).BeginInit();
            SuspendLayout();
            // 
            // groupBox2
            // 
            resources.ApplyResources(groupBox2, "groupBox2");
            groupBox2.Controls.Add(lblCaption);
            groupBox2.Controls.Add(btnUnprocessedDestination);
            groupBox2.Controls.Add(txtUnprocessedDestination);
            groupBox2.Controls.Add(chkUnprocessedDestination);
            groupBox2.Controls.Add(cmbDestFormat);
            groupBox2.Controls.Add(label2);
            groupBox2.Controls.Add(btnPlaceInOther);
            groupBox2.Controls.Add(btnPlaceInSource);
            groupBox2.Controls.Add(btnDestination);
            groupBox2.Controls.Add(txtDestination);
            groupBox2.Name = "groupBox2";
            groupBox2.TabStop = false;
            // 
            // lblCaption
            // 
            resources.ApplyResources(lblCaption, "lblCaption");
            lblCaption.Name = "lblCaption";
            // 
            // btnUnprocessedDestination
            // 
            resources.ApplyResources(btnUnprocessedDestination, "btnUnprocessedDestination");
            btnUnprocessedDestination.Name = "btnUnprocessedDestination";
            btnUnprocessedDestination.UseVisualStyleBackColor = true;
            // 
            // txtUnprocessedDestination
            // 
            resources.ApplyResources(txtUnprocessedDestination, "txtUnprocessedDestination");
            txtUnprocessedDestination.Name = "txtUnprocessedDestination";
            // 
            // chkUnprocessedDestination
            // 
            resources.ApplyResources(chkUnprocessedDestination, "chkUnprocessedDestination");
            chkUnprocessedDestination.Name = "chkUnprocessedDestination";
            chkUnprocessedDestination.UseVisualStyleBackColor = true;
            // 
            // cmbDestFormat
            // 
            cmbDestFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbDestFormat.FormattingEnabled = true;
            resources.ApplyResources(cmbDestFormat, "cmbDestFormat");
            cmbDestFormat.Name = "cmbDestFormat";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // btnPlaceInOther
            // 
            resources.ApplyResources(btnPlaceInOther, "btnPlaceInOther");
            btnPlaceInOther.Name = "btnPlaceInOther";
            btnPlaceInOther.UseVisualStyleBackColor = true;
            // 
            // btnPlaceInSource
            // 
            resources.ApplyResources(btnPlaceInSource, "btnPlaceInSource");
            btnPlaceInSource.Checked = true;
            btnPlaceInSource.Name = "btnPlaceInSource";
            btnPlaceInSource.TabStop = true;
            btnPlaceInSource.UseVisualStyleBackColor = true;
            // 
            // btnDestination
            // 
            resources.ApplyResources(btnDestination, "btnDestination");
            btnDestination.Name = "btnDestination";
            btnDestination.UseVisualStyleBackColor = true;
            // 
            // txtDestination
            // 
            resources.ApplyResources(txtDestination, "txtDestination");
            txtDestination.Name = "txtDestination";
            // 
            // groupBox3
            // 
            resources.ApplyResources(groupBox3, "groupBox3");
            groupBox3.Controls.Add(udResolution);
            groupBox3.Controls.Add(cbSetResolution);
            groupBox3.Controls.Add(label7);
            groupBox3.Controls.Add(udSizeLimit);
            groupBox3.Controls.Add(cbSizeLimit);
            groupBox3.Controls.Add(label5);
            groupBox3.Controls.Add(cbQuality);
            groupBox3.Controls.Add(label6);
            groupBox3.Controls.Add(chkRemoveToRecycle);
            groupBox3.Controls.Add(chkRemove);
            groupBox3.Controls.Add(label1);
            groupBox3.Controls.Add(cmbOverwrite);
            groupBox3.Name = "groupBox3";
            groupBox3.TabStop = false;
            // 
            // udResolution
            // 
            resources.ApplyResources(udResolution, "udResolution");
            udResolution.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            udResolution.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            udResolution.Name = "udResolution";
            udResolution.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // cbSetResolution
            // 
            resources.ApplyResources(cbSetResolution, "cbSetResolution");
            cbSetResolution.Name = "cbSetResolution";
            cbSetResolution.UseVisualStyleBackColor = true;
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            label7.Name = "label7";
            // 
            // udSizeLimit
            // 
            resources.ApplyResources(udSizeLimit, "udSizeLimit");
            udSizeLimit.Maximum = new decimal(new int[] { 4194304, 0, 0, 0 });
            udSizeLimit.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            udSizeLimit.Name = "udSizeLimit";
            udSizeLimit.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // cbSizeLimit
            // 
            resources.ApplyResources(cbSizeLimit, "cbSizeLimit");
            cbSizeLimit.Name = "cbSizeLimit";
            cbSizeLimit.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // cbQuality
            // 
            cbQuality.DropDownStyle = ComboBoxStyle.DropDownList;
            cbQuality.FormattingEnabled = true;
            resources.ApplyResources(cbQuality, "cbQuality");
            cbQuality.Name = "cbQuality";
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            // 
            // chkRemoveToRecycle
            // 
            resources.ApplyResources(chkRemoveToRecycle, "chkRemoveToRecycle");
            chkRemoveToRecycle.Name = "chkRemoveToRecycle";
            chkRemoveToRecycle.UseVisualStyleBackColor = true;
            // 
            // chkRemove
            // 
            resources.ApplyResources(chkRemove, "chkRemove");
            chkRemove.Name = "chkRemove";
            chkRemove.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // cmbOverwrite
            // 
            cmbOverwrite.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbOverwrite.FormattingEnabled = true;
            cmbOverwrite.Items.AddRange(new object[] {
                resources.GetString("cmbOverwrite.Items"),
                resources.GetString("cmbOverwrite.Items1"),
                resources.GetString("cmbOverwrite.Items2")});
            resources.ApplyResources(cmbOverwrite, "cmbOverwrite");
            cmbOverwrite.Name = "cmbOverwrite";
            // 
            // FileOptionsPage
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(groupBox3);
            Controls.Add(groupBox2);
            Name = "FileOptionsPage";
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)udResolution).EndInit();
            ((System.ComponentModel.ISupportInitialize)udSizeLimit).EndInit();
            ResumeLayout(false);
        }
    }
}
