/*
 * A settings page with two check boxes, for processing subfolders and for showing file extensions,
 * which an options dialog hosts through IOptionPage. LoadFromSettings copies the values in
 * Settings.Default into the boxes, and SaveToSettings writes the box states back. Reset changes
 * only the boxes, so its defaults reach the settings only when SaveToSettings runs afterwards. The
 * page title is read from a label that is never shown.
 */
using System.Windows.Forms;
using Mars.Common.Options;
using Mars.quariVia.PhotoProcessor.Gui.Properties;

namespace Mars.quariVia.PhotoProcessor.Gui.Options
{
    public class PhotoProcessorOptionsPage : UserControl, IOptionPage
    {
        #region Component Designer generated code
        
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
		private CheckBox chkProcessSubfolders;
		private Label lblCaption;
        private CheckBox chkShowFileExtension;
		
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
				// InitializeComponent never assigns components, so it can still be null here.
				if (components != null)
				{
            		components.Dispose();
            	}
            }
            
			base.Dispose(disposing);
        }
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.chkProcessSubfolders = new System.Windows.Forms.CheckBox();
			this.lblCaption = new System.Windows.Forms.Label();
            this.chkShowFileExtension = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// chkProcessSubfolders
			// 
			this.chkProcessSubfolders.AutoSize = true;
			this.chkProcessSubfolders.Location = new System.Drawing.Point(21, 17);
			this.chkProcessSubfolders.Name = "chkProcessSubfolders";
			this.chkProcessSubfolders.Size = new System.Drawing.Size(115, 17);
			this.chkProcessSubfolders.TabIndex = 0;
			this.chkProcessSubfolders.Text = "Process subfolders";
			this.chkProcessSubfolders.UseVisualStyleBackColor = true;
			// 
			// lblCaption
			// 
			this.lblCaption.AutoSize = true;
			this.lblCaption.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblCaption.Location = new System.Drawing.Point(336, 18);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Size = new System.Drawing.Size(54, 13);
			this.lblCaption.TabIndex = 10;
			this.lblCaption.Text = "Processor";
            this.lblCaption.Visible = false;

            // 
            // chkShowFileExtension
            // 
            this.chkShowFileExtension.AutoSize = true;
            this.chkShowFileExtension.Location = new System.Drawing.Point(21, 40);
            this.chkShowFileExtension.Name = "chkShowFileExtension";
            this.chkShowFileExtension.Size = new System.Drawing.Size(117, 17);
            this.chkShowFileExtension.TabIndex = 11;
            this.chkShowFileExtension.Text = "Show file extension";
            this.chkShowFileExtension.UseVisualStyleBackColor = true;

			// 
			// Control
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkShowFileExtension);
			this.Controls.Add(this.lblCaption);
			this.Controls.Add(this.chkProcessSubfolders);
			this.Name = "PhotoProcessorOptionsPage";
			this.Size = new System.Drawing.Size(428, 289);
			this.ResumeLayout(false);
			this.PerformLayout();
        }
		
		#endregion

        #region Constructor
        
        public PhotoProcessorOptionsPage()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();
        }
        
        #endregion

        #region IOptionPage implementation

        public string Caption
        {
            // The label is hidden on the page and serves only as the source of this text,
            // "Processor".
            get { return lblCaption.Text; }
        }

        public Control Control
        {
            // The page itself is the control the host embeds.
            get { return this; }
        }

        public int Index
        {
            get { return 11; }
        }

        public void LoadFromSettings()
        {
            // The boxes only mirror the settings; nothing changes in Settings.Default until
            // SaveToSettings runs.
            chkProcessSubfolders.Checked = Properties.Settings.Default.ProcessSubfolders;
            chkShowFileExtension.Checked = Properties.Settings.Default.ShowFileExtension;
        }

        public void SaveToSettings()
        {
            // These set values on Settings.Default in memory; nothing here calls Save on it.
            Properties.Settings.Default.ProcessSubfolders = chkProcessSubfolders.Checked;
            Properties.Settings.Default.ShowFileExtension = chkShowFileExtension.Checked;
        }

        public void Reset()
        {
            chkProcessSubfolders.Checked = true;
            chkShowFileExtension.Checked = true;
        }

        public string ErrorText
        {
            get { return string.Empty; }
        }

        public string ApplyAfterRestartText
        {
            get { return string.Empty; }
        }

        #endregion
    }
}
