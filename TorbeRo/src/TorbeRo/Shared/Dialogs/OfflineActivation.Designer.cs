namespace TorbeRo.Shared.Dialogs
{
    partial class OfflineActivation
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OfflineActivation));
            this.panel = new System.Windows.Forms.Panel();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabSendRequest = new System.Windows.Forms.TabPage();
            this.txtServiceKey = new System.Windows.Forms.TextBox();
            this.sendRequestBottomPanel = new System.Windows.Forms.Panel();
            this.btnCopyToClipboard = new System.Windows.Forms.Button();
            this.flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.lnkSupportEmail = new System.Windows.Forms.LinkLabel();
            this.lblGoToSecondTab = new System.Windows.Forms.Label();
            this.panelLicenseKey = new System.Windows.Forms.Panel();
            this.txtEmail = new System.Windows.Forms.TextBox();
            this.lblLicenseKey = new System.Windows.Forms.Label();
            this.lblEmail = new System.Windows.Forms.Label();
            this.btnGenerateServiceKey = new System.Windows.Forms.Button();
            this.txtLicenseKey = new System.Windows.Forms.TextBox();
            this.tabActivate = new System.Windows.Forms.TabPage();
            this.panelActivate = new System.Windows.Forms.Panel();
            this.btnActivate = new System.Windows.Forms.Button();
            this.txtActivationKey = new System.Windows.Forms.TextBox();
            this.flowLayoutPanelExpireDate = new System.Windows.Forms.FlowLayoutPanel();
            this.lblExpireDate = new System.Windows.Forms.Label();
            this.txtExpireDate = new System.Windows.Forms.TextBox();
            this.lblCreateDate = new System.Windows.Forms.Label();
            this.txtCreateDate = new System.Windows.Forms.TextBox();
            this.lblCopyActivationKey = new System.Windows.Forms.Label();
            this.bottomPanel = new System.Windows.Forms.Panel();
            this.btnClose = new System.Windows.Forms.Button();
            this.bottomLine = new System.Windows.Forms.Label();
            this.topPanel = new System.Windows.Forms.Panel();
            this.topLine = new System.Windows.Forms.Label();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.lblDescription = new System.Windows.Forms.Label();
            this.panel.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabSendRequest.SuspendLayout();
            this.sendRequestBottomPanel.SuspendLayout();
            this.flowLayoutPanel.SuspendLayout();
            this.panelLicenseKey.SuspendLayout();
            this.tabActivate.SuspendLayout();
            this.panelActivate.SuspendLayout();
            this.flowLayoutPanelExpireDate.SuspendLayout();
            this.bottomPanel.SuspendLayout();
            this.topPanel.SuspendLayout();
            this.tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // panel
            // 
            this.panel.Controls.Add(this.tabControl);
            resources.ApplyResources(this.panel, "panel");
            this.panel.Name = "panel";
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabSendRequest);
            this.tabControl.Controls.Add(this.tabActivate);
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            // 
            // tabSendRequest
            // 
            this.tabSendRequest.Controls.Add(this.txtServiceKey);
            this.tabSendRequest.Controls.Add(this.sendRequestBottomPanel);
            this.tabSendRequest.Controls.Add(this.flowLayoutPanel);
            this.tabSendRequest.Controls.Add(this.panelLicenseKey);
            resources.ApplyResources(this.tabSendRequest, "tabSendRequest");
            this.tabSendRequest.Name = "tabSendRequest";
            this.tabSendRequest.UseVisualStyleBackColor = true;
            // 
            // txtServiceKey
            // 
            this.txtServiceKey.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.txtServiceKey, "txtServiceKey");
            this.txtServiceKey.Name = "txtServiceKey";
            this.txtServiceKey.ReadOnly = true;
            this.txtServiceKey.TextChanged += new System.EventHandler(this.txtServiceKey_TextChanged);
            // 
            // sendRequestBottomPanel
            // 
            this.sendRequestBottomPanel.Controls.Add(this.btnCopyToClipboard);
            resources.ApplyResources(this.sendRequestBottomPanel, "sendRequestBottomPanel");
            this.sendRequestBottomPanel.Name = "sendRequestBottomPanel";
            // 
            // btnCopyToClipboard
            // 
            resources.ApplyResources(this.btnCopyToClipboard, "btnCopyToClipboard");
            this.btnCopyToClipboard.Name = "btnCopyToClipboard";
            this.btnCopyToClipboard.UseVisualStyleBackColor = true;
            this.btnCopyToClipboard.Click += new System.EventHandler(this.btnCopyToClipboard_Click);
            // 
            // flowLayoutPanel
            // 
            resources.ApplyResources(this.flowLayoutPanel, "flowLayoutPanel");
            this.flowLayoutPanel.Controls.Add(this.lnkSupportEmail);
            this.flowLayoutPanel.Controls.Add(this.lblGoToSecondTab);
            this.flowLayoutPanel.Name = "flowLayoutPanel";
            // 
            // lnkSupportEmail
            // 
            resources.ApplyResources(this.lnkSupportEmail, "lnkSupportEmail");
            this.flowLayoutPanel.SetFlowBreak(this.lnkSupportEmail, true);
            this.lnkSupportEmail.Name = "lnkSupportEmail";
            this.lnkSupportEmail.TabStop = true;
            this.lnkSupportEmail.UseCompatibleTextRendering = true;
            this.lnkSupportEmail.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkSupportEmail_LinkClicked);
            // 
            // lblGoToSecondTab
            // 
            resources.ApplyResources(this.lblGoToSecondTab, "lblGoToSecondTab");
            this.lblGoToSecondTab.Name = "lblGoToSecondTab";
            // 
            // panelLicenseKey
            // 
            this.panelLicenseKey.Controls.Add(this.txtEmail);
            this.panelLicenseKey.Controls.Add(this.lblLicenseKey);
            this.panelLicenseKey.Controls.Add(this.lblEmail);
            this.panelLicenseKey.Controls.Add(this.btnGenerateServiceKey);
            this.panelLicenseKey.Controls.Add(this.txtLicenseKey);
            resources.ApplyResources(this.panelLicenseKey, "panelLicenseKey");
            this.panelLicenseKey.Name = "panelLicenseKey";
            // 
            // txtEmail
            // 
            resources.ApplyResources(this.txtEmail, "txtEmail");
            this.txtEmail.Name = "txtEmail";
            this.txtEmail.TextChanged += new System.EventHandler(this.txtLicenseKey_TextChanged);
            // 
            // lblLicenseKey
            // 
            resources.ApplyResources(this.lblLicenseKey, "lblLicenseKey");
            this.lblLicenseKey.Name = "lblLicenseKey";
            // 
            // lblEmail
            // 
            resources.ApplyResources(this.lblEmail, "lblEmail");
            this.lblEmail.Name = "lblEmail";
            // 
            // btnGenerateServiceKey
            // 
            resources.ApplyResources(this.btnGenerateServiceKey, "btnGenerateServiceKey");
            this.btnGenerateServiceKey.Name = "btnGenerateServiceKey";
            this.btnGenerateServiceKey.UseVisualStyleBackColor = true;
            this.btnGenerateServiceKey.Click += new System.EventHandler(this.btnGenerateServiceKey_Click);
            // 
            // txtLicenseKey
            // 
            resources.ApplyResources(this.txtLicenseKey, "txtLicenseKey");
            this.txtLicenseKey.Name = "txtLicenseKey";
            this.txtLicenseKey.TextChanged += new System.EventHandler(this.txtLicenseKey_TextChanged);
            // 
            // tabActivate
            // 
            this.tabActivate.Controls.Add(this.txtActivationKey);
            this.tabActivate.Controls.Add(this.panelActivate);
            this.tabActivate.Controls.Add(this.flowLayoutPanelExpireDate);
            this.tabActivate.Controls.Add(this.lblCopyActivationKey);
            resources.ApplyResources(this.tabActivate, "tabActivate");
            this.tabActivate.Name = "tabActivate";
            this.tabActivate.UseVisualStyleBackColor = true;
            // 
            // panelActivate
            // 
            this.panelActivate.Controls.Add(this.btnActivate);
            resources.ApplyResources(this.panelActivate, "panelActivate");
            this.panelActivate.Name = "panelActivate";
            // 
            // btnActivate
            // 
            resources.ApplyResources(this.btnActivate, "btnActivate");
            this.btnActivate.Name = "btnActivate";
            this.btnActivate.UseVisualStyleBackColor = true;
            this.btnActivate.Click += new System.EventHandler(this.btnActivate_Click);
            // 
            // txtActivationKey
            // 
            this.txtActivationKey.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.txtActivationKey, "txtActivationKey");
            this.txtActivationKey.Name = "txtActivationKey";
            this.txtActivationKey.TextChanged += new System.EventHandler(this.txtActivationKey_TextChanged);
            // 
            // flowLayoutPanelExpireDate
            // 
            resources.ApplyResources(this.flowLayoutPanelExpireDate, "flowLayoutPanelExpireDate");
            this.flowLayoutPanelExpireDate.Controls.Add(this.lblExpireDate);
            this.flowLayoutPanelExpireDate.Controls.Add(this.txtExpireDate);
            this.flowLayoutPanelExpireDate.Controls.Add(this.lblCreateDate);
            this.flowLayoutPanelExpireDate.Controls.Add(this.txtCreateDate);
            this.flowLayoutPanelExpireDate.Name = "flowLayoutPanelExpireDate";
            // 
            // lblExpireDate
            // 
            resources.ApplyResources(this.lblExpireDate, "lblExpireDate");
            this.lblExpireDate.Name = "lblExpireDate";
            // 
            // txtExpireDate
            // 
            this.flowLayoutPanelExpireDate.SetFlowBreak(this.txtExpireDate, true);
            resources.ApplyResources(this.txtExpireDate, "txtExpireDate");
            this.txtExpireDate.Name = "txtExpireDate";
            this.txtExpireDate.TextChanged += new System.EventHandler(this.txtActivationKey_TextChanged);
            // 
            // lblCreateDate
            // 
            resources.ApplyResources(this.lblCreateDate, "lblCreateDate");
            this.lblCreateDate.Name = "lblCreateDate";
            // 
            // txtCreateDate
            // 
            resources.ApplyResources(this.txtCreateDate, "txtCreateDate");
            this.txtCreateDate.Name = "txtCreateDate";
            // 
            // lblCopyActivationKey
            // 
            resources.ApplyResources(this.lblCopyActivationKey, "lblCopyActivationKey");
            this.lblCopyActivationKey.Name = "lblCopyActivationKey";
            // 
            // bottomPanel
            // 
            this.bottomPanel.Controls.Add(this.btnClose);
            this.bottomPanel.Controls.Add(this.bottomLine);
            resources.ApplyResources(this.bottomPanel, "bottomPanel");
            this.bottomPanel.Name = "bottomPanel";
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnClose.Name = "btnClose";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // bottomLine
            // 
            this.bottomLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.bottomLine, "bottomLine");
            this.bottomLine.Name = "bottomLine";
            // 
            // topPanel
            // 
            this.topPanel.Controls.Add(this.topLine);
            this.topPanel.Controls.Add(this.tableLayoutPanel);
            resources.ApplyResources(this.topPanel, "topPanel");
            this.topPanel.Name = "topPanel";
            // 
            // topLine
            // 
            this.topLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.topLine, "topLine");
            this.topLine.Name = "topLine";
            // 
            // tableLayoutPanel
            // 
            resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
            this.tableLayoutPanel.Controls.Add(this.pictureBox, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.lblDescription, 1, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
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
            // OfflineActivation
            // 
            this.AcceptButton = this.btnClose;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel);
            this.Controls.Add(this.topPanel);
            this.Controls.Add(this.bottomPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OfflineActivation";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.panel.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.tabSendRequest.ResumeLayout(false);
            this.tabSendRequest.PerformLayout();
            this.sendRequestBottomPanel.ResumeLayout(false);
            this.flowLayoutPanel.ResumeLayout(false);
            this.flowLayoutPanel.PerformLayout();
            this.panelLicenseKey.ResumeLayout(false);
            this.panelLicenseKey.PerformLayout();
            this.tabActivate.ResumeLayout(false);
            this.tabActivate.PerformLayout();
            this.panelActivate.ResumeLayout(false);
            this.flowLayoutPanelExpireDate.ResumeLayout(false);
            this.flowLayoutPanelExpireDate.PerformLayout();
            this.bottomPanel.ResumeLayout(false);
            this.topPanel.ResumeLayout(false);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panel;
        private System.Windows.Forms.Panel bottomPanel;
        private System.Windows.Forms.Panel topPanel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.Label topLine;
        private System.Windows.Forms.Label bottomLine;
        protected System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabSendRequest;
        private System.Windows.Forms.TabPage tabActivate;
        private System.Windows.Forms.Button btnGenerateServiceKey;
        private System.Windows.Forms.TextBox txtLicenseKey;
        private System.Windows.Forms.Label lblEmail;
        private System.Windows.Forms.TextBox txtEmail;
        private System.Windows.Forms.Label lblLicenseKey;
        private System.Windows.Forms.LinkLabel lnkSupportEmail;
        private System.Windows.Forms.Label lblGoToSecondTab;
        private System.Windows.Forms.Panel panelLicenseKey;
        private System.Windows.Forms.TextBox txtServiceKey;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel;
        private System.Windows.Forms.Label lblCopyActivationKey;
        private System.Windows.Forms.TextBox txtActivationKey;
        private System.Windows.Forms.Panel panelActivate;
        private System.Windows.Forms.Button btnActivate;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelExpireDate;
        private System.Windows.Forms.Label lblExpireDate;
        private System.Windows.Forms.TextBox txtExpireDate;
        private System.Windows.Forms.Label lblCreateDate;
        private System.Windows.Forms.TextBox txtCreateDate;
        private System.Windows.Forms.Panel sendRequestBottomPanel;
        private System.Windows.Forms.Button btnCopyToClipboard;
    }
}
