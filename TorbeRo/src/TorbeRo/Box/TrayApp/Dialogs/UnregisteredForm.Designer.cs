namespace TorbeRo.Box.TrayApp.Dialogs
{
	partial class UnregisteredForm
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label lblEnterLicenseKey;
		private System.Windows.Forms.TextBox txtLicenseKey;
		private System.Windows.Forms.TextBox txtUserEmail;
		private System.Windows.Forms.Label lblUserEmail;
		private TransparentLabel blockControl;
		protected System.Windows.Forms.LinkLabel lnkProxySetting;
		private System.Windows.Forms.Button btnTrial;
		private System.Windows.Forms.Button btnBuy;
		private System.Windows.Forms.Button btnActivate;
		private System.Windows.Forms.Label lblTrialHasExpired;
		private System.Windows.Forms.LinkLabel lnkReportIssue;
		private System.Windows.Forms.LinkLabel lnkOfflineActivation;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UnregisteredForm));
			this.lblEnterLicenseKey = new System.Windows.Forms.Label();
			this.txtLicenseKey = new System.Windows.Forms.TextBox();
			this.txtUserEmail = new System.Windows.Forms.TextBox();
			this.lblUserEmail = new System.Windows.Forms.Label();
			this.blockControl = new TransparentLabel();
			this.lnkProxySetting = new System.Windows.Forms.LinkLabel();
			this.btnTrial = new System.Windows.Forms.Button();
			this.btnBuy = new System.Windows.Forms.Button();
			this.btnActivate = new System.Windows.Forms.Button();
			this.lblTrialHasExpired = new System.Windows.Forms.Label();
			this.lnkReportIssue = new System.Windows.Forms.LinkLabel();
			this.lnkOfflineActivation = new System.Windows.Forms.LinkLabel();
			this.ButtonsPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			// 
			// bottomLine
			// 
			resources.ApplyResources(this.bottomLine, "bottomLine");
			// 
			// ButtonsPanel
			// 
			resources.ApplyResources(this.ButtonsPanel, "ButtonsPanel");
			// 
			// lblEnterLicenseKey
			// 
			resources.ApplyResources(this.lblEnterLicenseKey, "lblEnterLicenseKey");
			this.lblEnterLicenseKey.Name = "lblEnterLicenseKey";
			// 
			// txtLicenseKey
			// 
			resources.ApplyResources(this.txtLicenseKey, "txtLicenseKey");
			this.txtLicenseKey.Name = "txtLicenseKey";
			this.txtLicenseKey.TextChanged += new System.EventHandler(this.IsValid);
			// 
			// txtUserEmail
			// 
			resources.ApplyResources(this.txtUserEmail, "txtUserEmail");
			this.txtUserEmail.Name = "txtUserEmail";
			this.txtUserEmail.TextChanged += new System.EventHandler(this.IsValid);
			// 
			// lblUserEmail
			// 
			resources.ApplyResources(this.lblUserEmail, "lblUserEmail");
			this.lblUserEmail.Name = "lblUserEmail";
			// 
			// blockControl
			// 
			this.blockControl.BackColor = System.Drawing.SystemColors.Control;
			this.blockControl.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			resources.ApplyResources(this.blockControl, "blockControl");
			this.blockControl.Name = "blockControl";
			this.blockControl.TabStop = false;
			this.blockControl.SetTextAlignment(System.Drawing.ContentAlignment.TopLeft);
			this.blockControl.Click += new System.EventHandler(this.blockControl_Click);
			// 
			// lnkProxySetting
			// 
			resources.ApplyResources(this.lnkProxySetting, "lnkProxySetting");
			this.lnkProxySetting.Name = "lnkProxySetting";
			this.lnkProxySetting.TabStop = true;
			this.lnkProxySetting.UseCompatibleTextRendering = true;
			this.lnkProxySetting.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkProxySetting_LinkClicked);
			// 
			// btnTrial
			// 
			resources.ApplyResources(this.btnTrial, "btnTrial");
			this.btnTrial.ForeColor = System.Drawing.Color.Blue;
			this.btnTrial.Name = "btnTrial";
			this.btnTrial.UseVisualStyleBackColor = true;
			this.btnTrial.Click += new System.EventHandler(this.btnTrial_Click);
			// 
			// btnBuy
			// 
			resources.ApplyResources(this.btnBuy, "btnBuy");
			this.btnBuy.Name = "btnBuy";
			this.btnBuy.UseVisualStyleBackColor = true;
			this.btnBuy.Click += new System.EventHandler(this.buy_Click);
			// 
			// btnActivate
			// 
			resources.ApplyResources(this.btnActivate, "btnActivate");
			this.btnActivate.Name = "btnActivate";
			this.btnActivate.UseVisualStyleBackColor = true;
			this.btnActivate.Click += new System.EventHandler(this.activate_Click);
			// 
			// lblTrialHasExpired
			// 
			resources.ApplyResources(this.lblTrialHasExpired, "lblTrialHasExpired");
			this.lblTrialHasExpired.ForeColor = System.Drawing.Color.Red;
			this.lblTrialHasExpired.Name = "lblTrialHasExpired";
			// 
			// lnkReportIssue
			// 
			resources.ApplyResources(this.lnkReportIssue, "lnkReportIssue");
			this.lnkReportIssue.Name = "lnkReportIssue";
			this.lnkReportIssue.TabStop = true;
			this.lnkReportIssue.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkReportIssue_LinkClicked);
			// 
			// lnkOfflineActivation
			// 
			resources.ApplyResources(this.lnkOfflineActivation, "lnkOfflineActivation");
			this.lnkOfflineActivation.Name = "lnkOfflineActivation";
			this.lnkOfflineActivation.TabStop = true;
			this.lnkOfflineActivation.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkOfflineActivation_LinkClicked);
			// 
			// UnregisteredForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lnkOfflineActivation);
			this.Controls.Add(this.lnkReportIssue);
			this.Controls.Add(this.lblTrialHasExpired);
			this.Controls.Add(this.btnActivate);
			this.Controls.Add(this.btnBuy);
			this.Controls.Add(this.btnTrial);
			this.Controls.Add(this.lnkProxySetting);
			this.Controls.Add(this.txtLicenseKey);
			this.Controls.Add(this.txtUserEmail);
			this.Controls.Add(this.lblUserEmail);
			this.Controls.Add(this.lblEnterLicenseKey);
			this.Controls.Add(this.blockControl);
			this.KeyPreview = true;
			this.Name = "UnregisteredForm";
			this.ShowInTaskbar = true;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UnregisteredForm_FormClosing);
			this.Load += new System.EventHandler(this.UnregisteredForm_Load);
			this.Controls.SetChildIndex(this.blockControl, 0);
			this.Controls.SetChildIndex(this.ButtonsPanel, 0);
			this.Controls.SetChildIndex(this.bannerPanel, 0);
			this.Controls.SetChildIndex(this.lblEnterLicenseKey, 0);
			this.Controls.SetChildIndex(this.lblUserEmail, 0);
			this.Controls.SetChildIndex(this.txtUserEmail, 0);
			this.Controls.SetChildIndex(this.txtLicenseKey, 0);
			this.Controls.SetChildIndex(this.lnkProxySetting, 0);
			this.Controls.SetChildIndex(this.btnTrial, 0);
			this.Controls.SetChildIndex(this.btnBuy, 0);
			this.Controls.SetChildIndex(this.btnActivate, 0);
			this.Controls.SetChildIndex(this.lblTrialHasExpired, 0);
			this.Controls.SetChildIndex(this.lnkReportIssue, 0);
			this.Controls.SetChildIndex(this.lnkOfflineActivation, 0);
			this.ButtonsPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
