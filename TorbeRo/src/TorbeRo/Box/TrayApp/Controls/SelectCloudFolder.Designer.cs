namespace TorbeRo.Box.TrayApp.Controls
{
    partial class SelectCloudFolder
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectCloudFolder));
            this.comboBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // comboBox
            // 
            resources.ApplyResources(this.comboBox, "comboBox");
            this.comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox.FormattingEnabled = true;
            this.comboBox.Name = "comboBox";
            this.comboBox.DropDown += new System.EventHandler(this.comboBox_DropDown);
            this.comboBox.SelectedIndexChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            this.comboBox.DropDownClosed += new System.EventHandler(this.comboBox_DropDownClosed);
            this.comboBox.EnabledChanged += new System.EventHandler(this.comboBox_EnabledChanged);
            this.comboBox.TextChanged += new System.EventHandler(this.comboBox_TextChanged);
            // 
            // SelectDatabase
            // 
            this.Controls.Add(this.comboBox);
            resources.ApplyResources(this, "$this");
            this.Name = "SelectDatabase";
            this.Enter += new System.EventHandler(this.SelectCloudFolder_Enter);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ComboBox comboBox;
    }
}
