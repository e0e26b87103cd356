using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace TorbeRo.Box.TrayApp.Dialogs
{
    public partial class ImportSettings
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportSettings));
            this.txtImportFile = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.lblSelectAccount = new System.Windows.Forms.Label();
            this.cbxSelectAccount = new System.Windows.Forms.ComboBox();
            this.line = new System.Windows.Forms.Label();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.lblDescription = new System.Windows.Forms.Label();
            this.rbFromFreeware = new System.Windows.Forms.RadioButton();
            this.rbFromPRO = new System.Windows.Forms.RadioButton();
            this.rbFromFile = new System.Windows.Forms.RadioButton();
            this.chkImportSyncFolders = new System.Windows.Forms.CheckBox();
            this.ButtonsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // Mono closes a modal form as soon as DialogResult is set, before the Click handler could refuse: OK is set by the handler.
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.None;
            // 
            // bottomLine
            // 
            resources.ApplyResources(this.bottomLine, "bottomLine");
            // 
            // ButtonsPanel
            // 
            resources.ApplyResources(this.ButtonsPanel, "ButtonsPanel");
            // 
            // txtImportFile
            // 
            resources.ApplyResources(this.txtImportFile, "txtImportFile");
            this.txtImportFile.Name = "txtImportFile";
            this.txtImportFile.TextChanged += new System.EventHandler(this.txtImportFile_TextChanged);
            // 
            // btnBrowse
            // 
            resources.ApplyResources(this.btnBrowse, "btnBrowse");
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lblSelectAccount
            // 
            resources.ApplyResources(this.lblSelectAccount, "lblSelectAccount");
            this.lblSelectAccount.Name = "lblSelectAccount";
            // 
            // cbxSelectAccount
            // 
            resources.ApplyResources(this.cbxSelectAccount, "cbxSelectAccount");
            this.cbxSelectAccount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxSelectAccount.FormattingEnabled = true;
            this.cbxSelectAccount.Name = "cbxSelectAccount";
            this.cbxSelectAccount.DropDown += new System.EventHandler(this.cbxSelectAccount_DropDown);
            this.cbxSelectAccount.SelectedIndexChanged += new System.EventHandler(this.cbxSelectAccount_SelectedIndexChanged);
            // 
            // line
            // 
            resources.ApplyResources(this.line, "line");
            this.line.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.line.Name = "line";
            // 
            // pictureBox
            // 
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            // 
            // lblDescription
            // 
            resources.ApplyResources(this.lblDescription, "lblDescription");
            this.lblDescription.Name = "lblDescription";
            // 
            // rbFromFreeware
            // 
            resources.ApplyResources(this.rbFromFreeware, "rbFromFreeware");
            this.rbFromFreeware.Checked = true;
            this.rbFromFreeware.Name = "rbFromFreeware";
            this.rbFromFreeware.TabStop = true;
            this.rbFromFreeware.UseVisualStyleBackColor = true;
            this.rbFromFreeware.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // rbFromPRO
            // 
            resources.ApplyResources(this.rbFromPRO, "rbFromPRO");
            this.rbFromPRO.Name = "rbFromPRO";
            this.rbFromPRO.UseVisualStyleBackColor = true;
            this.rbFromPRO.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // rbFromFile
            // 
            resources.ApplyResources(this.rbFromFile, "rbFromFile");
            this.rbFromFile.Name = "rbFromFile";
            this.rbFromFile.UseVisualStyleBackColor = true;
            this.rbFromFile.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // chkImportSyncFolders
            // 
            resources.ApplyResources(this.chkImportSyncFolders, "chkImportSyncFolders");
            this.chkImportSyncFolders.Name = "chkImportSyncFolders";
            this.chkImportSyncFolders.UseVisualStyleBackColor = true;
            // 
            // ImportSettings
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkImportSyncFolders);
            this.Controls.Add(this.rbFromFile);
            this.Controls.Add(this.rbFromPRO);
            this.Controls.Add(this.rbFromFreeware);
            this.Controls.Add(this.cbxSelectAccount);
            this.Controls.Add(this.lblSelectAccount);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.txtImportFile);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.line);
            this.Controls.Add(this.pictureBox);
            this.Name = "ImportSettings";
            this.Controls.SetChildIndex(this.pictureBox, 0);
            this.Controls.SetChildIndex(this.line, 0);
            this.Controls.SetChildIndex(this.lblDescription, 0);
            this.Controls.SetChildIndex(this.txtImportFile, 0);
            this.Controls.SetChildIndex(this.btnBrowse, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.lblSelectAccount, 0);
            this.Controls.SetChildIndex(this.cbxSelectAccount, 0);
            this.Controls.SetChildIndex(this.rbFromFreeware, 0);
            this.Controls.SetChildIndex(this.rbFromPRO, 0);
            this.Controls.SetChildIndex(this.rbFromFile, 0);
            this.Controls.SetChildIndex(this.ButtonsPanel, 0);
            this.Controls.SetChildIndex(this.chkImportSyncFolders, 0);
            this.ButtonsPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        protected TextBox txtImportFile;
        protected Button btnBrowse;
        private Label label1;
        protected ComboBox cbxSelectAccount;
        protected Label lblSelectAccount;
        protected Label line;
        protected PictureBox pictureBox;
        protected Label lblDescription;
        protected RadioButton rbFromFreeware;
        protected RadioButton rbFromPRO;
        protected RadioButton rbFromFile;
        private CheckBox chkImportSyncFolders;
    }
}
