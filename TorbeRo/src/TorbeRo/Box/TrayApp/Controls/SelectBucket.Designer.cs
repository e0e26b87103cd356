namespace TorbeRo.Box.TrayApp.Controls
{
    partial class SelectBucket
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectBucket));
            this.cmbBuckets = new System.Windows.Forms.ComboBox();
            this.lblBucketName = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // cmbBuckets
            // 
            resources.ApplyResources(this.cmbBuckets, "cmbBuckets");
            this.cmbBuckets.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBuckets.FormattingEnabled = true;
            this.cmbBuckets.Name = "cmbBuckets";
            this.cmbBuckets.DropDown += new System.EventHandler(this.cmbBuckets_DropDown);
            this.cmbBuckets.SelectedIndexChanged += new System.EventHandler(this.cmbBuckets_SelectedIndexChanged);
            this.cmbBuckets.DropDownClosed += new System.EventHandler(this.cmbBuckets_DropDownClosed);
            this.cmbBuckets.EnabledChanged += new System.EventHandler(this.cmbBuckets_EnabledChanged);
            this.cmbBuckets.TextChanged += new System.EventHandler(this.cmbBuckets_TextChanged);
            // 
            // lblBucketName
            // 
            resources.ApplyResources(this.lblBucketName, "lblBucketName");
            this.lblBucketName.Name = "lblBucketName";
            // 
            // SelectBucket
            // 
            this.Controls.Add(this.cmbBuckets);
            this.Controls.Add(this.lblBucketName);
            resources.ApplyResources(this, "$this");
            this.Name = "SelectBucket";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox cmbBuckets;
        private System.Windows.Forms.ToolTip toolTip;
        protected internal System.Windows.Forms.Label lblBucketName;
    }
}
