namespace Mars.quariVia.PhotoProcessor.Gui.Browser
{
	partial class ImageBrowser
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.splitTopBar = new System.Windows.Forms.SplitContainer();
			this.btnRefresh = new System.Windows.Forms.Button();
			this.btnFolderUp = new System.Windows.Forms.Button();
			this.cmbFolder = new GongSolutions.Shell.ShellComboBox();
			this.cmbExtensions = new Mars.Common.Controls.CheckedListComboBox();
			this.cmbFileName = new FileNameComboBox();
			this.tooltip = new System.Windows.Forms.ToolTip(this.components);
			this.fileView = new FileListView();
			this.fileSystemWatcher = new System.IO.FileSystemWatcher();
			((System.ComponentModel.ISupportInitialize)(this.splitTopBar)).BeginInit();
			this.splitTopBar.Panel1.SuspendLayout();
			this.splitTopBar.Panel2.SuspendLayout();
			this.splitTopBar.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher)).BeginInit();
			this.SuspendLayout();
			// 
			// splitTopBar
			// 
			this.splitTopBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.splitTopBar.Location = new System.Drawing.Point(0, 0);
			this.splitTopBar.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
			this.splitTopBar.Name = "splitTopBar";
			// 
			// splitTopBar.Panel1
			// 
			this.splitTopBar.Panel1.Controls.Add(this.btnRefresh);
			this.splitTopBar.Panel1.Controls.Add(this.btnFolderUp);
			this.splitTopBar.Panel1.Controls.Add(this.cmbFolder);
			// 
			// splitTopBar.Panel2
			// 
			this.splitTopBar.Panel2.Controls.Add(this.cmbExtensions);
			this.splitTopBar.Panel2.Controls.Add(this.cmbFileName);
			this.splitTopBar.Size = new System.Drawing.Size(508, 23);
			this.splitTopBar.SplitterDistance = 270;
			this.splitTopBar.TabIndex = 4;
			// 
			// btnRefresh
			// 
			this.btnRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.btnRefresh.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnRefresh.Image = global::Mars.quariVia.PhotoProcessor.Gui.Properties.Resources.Refresh;
			this.btnRefresh.Location = new System.Drawing.Point(247, -1);
			this.btnRefresh.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.Size = new System.Drawing.Size(24, 25);
			this.btnRefresh.TabIndex = 4;
			this.btnRefresh.UseVisualStyleBackColor = true;
			// 
			// btnFolderUp
			// 
			this.btnFolderUp.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.btnFolderUp.Font = new System.Drawing.Font("Symbol", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.btnFolderUp.Location = new System.Drawing.Point(221, -1);
			this.btnFolderUp.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.btnFolderUp.Name = "btnFolderUp";
			this.btnFolderUp.Size = new System.Drawing.Size(24, 25);
			this.btnFolderUp.TabIndex = 3;
			this.btnFolderUp.Text = "\u00AD";
			this.btnFolderUp.UseVisualStyleBackColor = true;
			// 
			// cmbFolder
			// 
			this.cmbFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.cmbFolder.Location = new System.Drawing.Point(0, 0);
			this.cmbFolder.Margin = new System.Windows.Forms.Padding(0);
			this.cmbFolder.Name = "cmbFolder";
			this.cmbFolder.ShowFileSystemPath = true;
			this.cmbFolder.Size = new System.Drawing.Size(218, 23);
			this.cmbFolder.TabIndex = 2;
			this.cmbFolder.Text = "shellComboBox1";
			// 
			// cmbExtensions
			// 
			this.cmbExtensions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.cmbExtensions.DropDownHeight = 130;
			this.cmbExtensions.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.cmbExtensions.FormattingEnabled = true;
			this.cmbExtensions.IntegralHeight = false;
			this.cmbExtensions.Location = new System.Drawing.Point(135, 0);
			this.cmbExtensions.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.cmbExtensions.Name = "cmbExtensions";
			this.cmbExtensions.Size = new System.Drawing.Size(99, 23);
			this.cmbExtensions.TabIndex = 7;
			// 
			// cmbFileName
			// 
			this.cmbFileName.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.cmbFileName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.cmbFileName.ItemHeight = 15;
			this.cmbFileName.Location = new System.Drawing.Point(0, 0);
			this.cmbFileName.Margin = new System.Windows.Forms.Padding(0);
			this.cmbFileName.Name = "cmbFileName";
			this.cmbFileName.Size = new System.Drawing.Size(132, 23);
			this.cmbFileName.TabIndex = 0;
			// 
			// fileView
			// 
			this.fileView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.fileView.HideSelection = false;
			this.fileView.Location = new System.Drawing.Point(0, 29);
			this.fileView.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
			this.fileView.Name = "fileView";
			this.fileView.Size = new System.Drawing.Size(508, 334);
			this.fileView.TabIndex = 5;
			this.fileView.UseCompatibleStateImageBehavior = false;
			// 
			// fileSystemWatcher
			// 
			this.fileSystemWatcher.EnableRaisingEvents = true;
			this.fileSystemWatcher.SynchronizingObject = this;
			// 
			// ImageBrowser
			// 
			this.Controls.Add(this.fileView);
			this.Controls.Add(this.splitTopBar);
			this.Name = "ImageBrowser";
			this.Size = new System.Drawing.Size(508, 363);
			this.splitTopBar.Panel1.ResumeLayout(false);
			this.splitTopBar.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitTopBar)).EndInit();
			this.splitTopBar.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private GongSolutions.Shell.ShellComboBox cmbFolder;
		private System.Windows.Forms.SplitContainer splitTopBar;
		private FileListView fileView;
		private FileNameComboBox cmbFileName;
		private Mars.Common.Controls.CheckedListComboBox cmbExtensions;
		private System.Windows.Forms.Button btnFolderUp;
		private System.Windows.Forms.ToolTip tooltip;
		private System.Windows.Forms.Button btnRefresh;
		private System.IO.FileSystemWatcher fileSystemWatcher;
	}
}
