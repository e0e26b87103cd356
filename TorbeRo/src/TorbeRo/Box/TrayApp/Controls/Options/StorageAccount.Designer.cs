namespace TorbeRo.Box.TrayApp.Controls.Options
{
    partial class StorageAccount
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StorageAccount));
            this.cloudTypePanel = new System.Windows.Forms.Panel();
            this.pictureCloudType = new System.Windows.Forms.PictureBox();
            this.lblCloudType = new System.Windows.Forms.Label();
            this.cmbCloudTypes = new System.Windows.Forms.ComboBox();
            this.optionsPanel = new System.Windows.Forms.Panel();
            this.lblLine = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.panel.SuspendLayout();
            this.topPanel.SuspendLayout();
            this.cloudTypePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCloudType)).BeginInit();
            this.SuspendLayout();
            // 
            // lblDescription
            // 
            resources.ApplyResources(this.lblDescription, "lblDescription");
            // 
            // line
            // 
            resources.ApplyResources(this.line, "line");
            // 
            // panel
            // 
            this.panel.Controls.Add(this.optionsPanel);
            this.panel.Controls.Add(this.lblLine);
            this.panel.Controls.Add(this.cloudTypePanel);
            resources.ApplyResources(this.panel, "panel");
            // 
            // topPanel
            // 
            resources.ApplyResources(this.topPanel, "topPanel");
            // 
            // cloudTypePanel
            // 
            this.cloudTypePanel.Controls.Add(this.pictureCloudType);
            this.cloudTypePanel.Controls.Add(this.lblCloudType);
            this.cloudTypePanel.Controls.Add(this.cmbCloudTypes);
            resources.ApplyResources(this.cloudTypePanel, "cloudTypePanel");
            this.cloudTypePanel.Name = "cloudTypePanel";
            // 
            // pictureCloudType
            // 
            this.pictureCloudType.Image = global::TorbeRo.Box.TrayApp.Properties.Resources.amazon32;
            resources.ApplyResources(this.pictureCloudType, "pictureCloudType");
            this.pictureCloudType.Name = "pictureCloudType";
            this.pictureCloudType.TabStop = false;
            // 
            // lblCloudType
            // 
            resources.ApplyResources(this.lblCloudType, "lblCloudType");
            this.lblCloudType.Name = "lblCloudType";
            // 
            // cmbCloudTypes
            // 
            resources.ApplyResources(this.cmbCloudTypes, "cmbCloudTypes");
            this.cmbCloudTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCloudTypes.FormattingEnabled = true;
            this.cmbCloudTypes.Name = "cmbCloudTypes";
            this.cmbCloudTypes.SelectedIndexChanged += new System.EventHandler(this.cmbCloudTypes_SelectedIndexChanged);
            // 
            // optionsPanel
            // 
            resources.ApplyResources(this.optionsPanel, "optionsPanel");
            this.optionsPanel.Name = "optionsPanel";
            // 
            // lblLine
            // 
            this.lblLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.lblLine, "lblLine");
            this.lblLine.Name = "lblLine";
            // 
            // StorageAccount
            // 
            this.Name = "StorageAccount";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.panel.ResumeLayout(false);
            this.topPanel.ResumeLayout(false);
            this.topPanel.PerformLayout();
            this.cloudTypePanel.ResumeLayout(false);
            this.cloudTypePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCloudType)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel cloudTypePanel;
        private System.Windows.Forms.PictureBox pictureCloudType;
        private System.Windows.Forms.Label lblCloudType;
        private System.Windows.Forms.ComboBox cmbCloudTypes;
        protected System.Windows.Forms.Panel optionsPanel;
        protected System.Windows.Forms.Label lblLine;
    }
}
