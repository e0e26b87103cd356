namespace TorbeRo.Box.TrayApp.Controls.Options
{
    partial class SyncOptions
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SyncOptions));
            this.lblSyncPeriod = new System.Windows.Forms.Label();
            this.cmbPeriod = new System.Windows.Forms.ComboBox();
            this.lblSeconds = new System.Windows.Forms.Label();
            this.chkRemoveToRecycleBin = new System.Windows.Forms.CheckBox();
            this.lblSyncFolder = new System.Windows.Forms.Label();
            this.txtLocalSyncFolder = new System.Windows.Forms.TextBox();
            this.btnExplore = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.panel.SuspendLayout();
            this.topPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblDescription
            // 
            resources.ApplyResources(this.lblDescription, "lblDescription");
            // 
            // panel
            // 
            this.panel.Controls.Add(this.btnExplore);
            this.panel.Controls.Add(this.txtLocalSyncFolder);
            this.panel.Controls.Add(this.lblSyncFolder);
            this.panel.Controls.Add(this.chkRemoveToRecycleBin);
            this.panel.Controls.Add(this.lblSeconds);
            this.panel.Controls.Add(this.cmbPeriod);
            this.panel.Controls.Add(this.lblSyncPeriod);
            resources.ApplyResources(this.panel, "panel");
            // 
            // topPanel
            // 
            resources.ApplyResources(this.topPanel, "topPanel");
            // 
            // lblSyncPeriod
            // 
            resources.ApplyResources(this.lblSyncPeriod, "lblSyncPeriod");
            this.lblSyncPeriod.Name = "lblSyncPeriod";
            // 
            // cmbPeriod
            // 
            this.cmbPeriod.FormattingEnabled = true;
            this.cmbPeriod.Items.AddRange(new object[] {
            resources.GetString("cmbPeriod.Items"),
            resources.GetString("cmbPeriod.Items1"),
            resources.GetString("cmbPeriod.Items2"),
            resources.GetString("cmbPeriod.Items3"),
            resources.GetString("cmbPeriod.Items4"),
            resources.GetString("cmbPeriod.Items5"),
            resources.GetString("cmbPeriod.Items6")});
            resources.ApplyResources(this.cmbPeriod, "cmbPeriod");
            this.cmbPeriod.Name = "cmbPeriod";
            this.cmbPeriod.TextChanged += new System.EventHandler(this.cmbPeriod_TextChanged);
            this.cmbPeriod.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cmbPeriod_KeyDown);
            this.cmbPeriod.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbPeriod_KeyPress);
            // 
            // lblSeconds
            // 
            resources.ApplyResources(this.lblSeconds, "lblSeconds");
            this.lblSeconds.Name = "lblSeconds";
            // 
            // chkRemoveToRecycleBin
            // 
            resources.ApplyResources(this.chkRemoveToRecycleBin, "chkRemoveToRecycleBin");
            this.chkRemoveToRecycleBin.Checked = true;
            this.chkRemoveToRecycleBin.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkRemoveToRecycleBin.Name = "chkRemoveToRecycleBin";
            this.chkRemoveToRecycleBin.UseVisualStyleBackColor = true;
            this.chkRemoveToRecycleBin.CheckedChanged += new System.EventHandler(this.chkRemoveToRecycleBin_CheckedChanged);
            // 
            // lblSyncFolder
            // 
            resources.ApplyResources(this.lblSyncFolder, "lblSyncFolder");
            this.lblSyncFolder.Name = "lblSyncFolder";
            // 
            // txtLocalSyncFolder
            // 
            resources.ApplyResources(this.txtLocalSyncFolder, "txtLocalSyncFolder");
            this.txtLocalSyncFolder.Name = "txtLocalSyncFolder";
            this.txtLocalSyncFolder.ReadOnly = true;
            this.txtLocalSyncFolder.TextChanged += new System.EventHandler(this.txtLocalSyncFolder_TextChanged);
            // 
            // btnExplore
            // 
            resources.ApplyResources(this.btnExplore, "btnExplore");
            this.btnExplore.Name = "btnExplore";
            this.btnExplore.UseVisualStyleBackColor = true;
            this.btnExplore.Click += new System.EventHandler(this.btnExplore_Click);
            // 
            // SyncOptions
            // 
            this.Name = "SyncOptions";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.panel.ResumeLayout(false);
            this.panel.PerformLayout();
            this.topPanel.ResumeLayout(false);
            this.topPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lblSeconds;
        private System.Windows.Forms.ComboBox cmbPeriod;
        private System.Windows.Forms.Label lblSyncPeriod;
        private System.Windows.Forms.CheckBox chkRemoveToRecycleBin;
        private System.Windows.Forms.Button btnExplore;
        private System.Windows.Forms.TextBox txtLocalSyncFolder;
        private System.Windows.Forms.Label lblSyncFolder;
    }
}
