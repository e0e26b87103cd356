/*
 * Edits an S3 account: the text boxes and check boxes map one-to-one onto an S3Settings object
 * carried in SolleToAccountSettings.Settings. Init copies the stored values into the controls and
 * ApplySettings trims the text and writes it back; each then calls its base method. Validation
 * first requires a non-blank access key and secret, then defers to the base rules. Every edit to
 * these fields is routed to the inherited textBox_TextChanged handler.
 */
using System;
using System.Windows.Forms;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp.Properties;
using TorbeRo.Base;
using System.Reflection;
using TorbeRo.Client.Options;

namespace TorbeRo.Box.TrayApp.Controls.Options.Accounts
{
	[Obfuscation]
	public class S3Options : BaseAccountOptions
	{
		public override bool IsValid
		{
			get
			{
				// The cached flag is reset first, so a missing key leaves it false instead of
				// holding an earlier result.
				m_isValid = false;
				if(!IsAccountSpecified) return false;
				m_isValid = base.IsValid;
				return m_isValid;
			}
		}

		protected override bool IsAccountSpecified
		{
			get
			{
				// Trim makes a whitespace-only key count as missing, e.g. "  " becomes "". The
				// access key is checked first, so if both are blank only its message and control
				// are reported.
				if(String.IsNullOrEmpty(txtAccessKey.Text.Trim()))
				{
					m_errorMessage = Properties.Resources.strAccessKeyIsNotSpecified;
					m_invalidControl = txtAccessKey;
					return false;
				}
				if(String.IsNullOrEmpty(txtSecurityKey.Text.Trim()))
				{
					m_errorMessage = Properties.Resources.strSecretKeyIsNotSpecified;
					m_invalidControl = txtSecurityKey;
					return false;
				}
				return true;
			}
		}

		public S3Options()
		{
			InitializeComponent();
			txtAccessKey.TextChanged += textBox_TextChanged;
			txtSecurityKey.TextChanged += textBox_TextChanged;
			txtServicePoint.TextChanged += textBox_TextChanged;
			chkUseSSL.CheckedChanged += textBox_TextChanged;
			chkGovCloud.CheckedChanged += textBox_TextChanged;
		}

		protected override SolleToAccountSettings CreateNewSettings()
		{
			var settings = base.CreateNewSettings();
			// Swapping in an S3Settings is what lets the casts in Init and ApplySettings succeed
			// for a new account.
			settings.Settings = new S3Settings();
			return settings;
		}

		protected override void Init(SolleToAccountSettings settings)
		{
			// The hard cast throws InvalidCastException if the container holds another settings
			// type.
			var setting = (S3Settings) settings.Settings;

			txtName.Text = setting.Name;
			txtAccessKey.Text = setting.AWSKey;
			txtSecurityKey.Text = setting.AWSSecret;
			txtServicePoint.Text = setting.ServicePoint;

			chkUseSSL.Checked = setting.UseSSL;
			chkGovCloud.Checked = setting.IsGovCloudAccount;
			
			base.Init(settings);
		}

		protected override void ApplySettings(SolleToAccountSettings settings)
		{
			var setting = (S3Settings) settings.Settings;

			// Values are stored trimmed, matching the trimmed checks in IsAccountSpecified.
			setting.Name = txtName.Text.Trim();
			setting.AWSKey = txtAccessKey.Text.Trim();
			setting.AWSSecret = txtSecurityKey.Text.Trim();
			setting.ServicePoint = txtServicePoint.Text.Trim();
			setting.UseSSL = chkUseSSL.Checked;
			setting.IsGovCloudAccount = chkGovCloud.Checked;
			
			base.ApplySettings(settings);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		protected System.Windows.Forms.CheckBox chkGovCloud;
		protected System.Windows.Forms.TextBox txtSecurityKey;
		protected System.Windows.Forms.TextBox txtAccessKey;
		protected System.Windows.Forms.Label lblSecurityKey;
		protected System.Windows.Forms.Label lblAccessKey;
		protected System.Windows.Forms.Label lblServicePoint;
		protected System.Windows.Forms.TextBox txtServicePoint;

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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(S3Options));
			this.chkGovCloud = new System.Windows.Forms.CheckBox();
			this.txtSecurityKey = new System.Windows.Forms.TextBox();
			this.lblSecurityKey = new System.Windows.Forms.Label();
			this.txtAccessKey = new System.Windows.Forms.TextBox();
			this.lblAccessKey = new System.Windows.Forms.Label();
			this.lblServicePoint = new System.Windows.Forms.Label();
			this.txtServicePoint = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			this.panel.SuspendLayout();
			this.topPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// lnkImport
			// 
			resources.ApplyResources(this.lnkImport, "lnkImport");
			// 
			// txtName
			// 
			resources.ApplyResources(this.txtName, "txtName");
			// 
			// lblName
			// 
			resources.ApplyResources(this.lblName, "lblName");
			// 
			// lnkTestCertificate
			// 
			resources.ApplyResources(this.lnkTestCertificate, "lnkTestCertificate");
			// 
			// chkUseSSL
			// 
			resources.ApplyResources(this.chkUseSSL, "chkUseSSL");
			// 
			// lblDescription
			// 
			resources.ApplyResources(this.lblDescription, "lblDescription");
			// 
			// panel
			// 
			this.panel.Controls.Add(this.chkGovCloud);
			this.panel.Controls.Add(this.txtSecurityKey);
			this.panel.Controls.Add(this.lblSecurityKey);
			this.panel.Controls.Add(this.txtAccessKey);
			this.panel.Controls.Add(this.lblAccessKey);
			this.panel.Controls.Add(this.lblServicePoint);
			this.panel.Controls.Add(this.txtServicePoint);
			resources.ApplyResources(this.panel, "panel");
			this.panel.Controls.SetChildIndex(this.selectBucket, 0);
			this.panel.Controls.SetChildIndex(this.lnkTestCertificate, 0);
			this.panel.Controls.SetChildIndex(this.chkUseSSL, 0);
			this.panel.Controls.SetChildIndex(this.btnTest, 0);
			this.panel.Controls.SetChildIndex(this.lnkProxySettings, 0);
			this.panel.Controls.SetChildIndex(this.lblName, 0);
			this.panel.Controls.SetChildIndex(this.txtName, 0);
			this.panel.Controls.SetChildIndex(this.lblAccessKey, 0);
			this.panel.Controls.SetChildIndex(this.txtAccessKey, 0);
			this.panel.Controls.SetChildIndex(this.lblSecurityKey, 0);
			this.panel.Controls.SetChildIndex(this.txtSecurityKey, 0);
			this.panel.Controls.SetChildIndex(this.chkGovCloud, 0);
			this.panel.Controls.SetChildIndex(this.lnkImport, 0);
			// 
			// topPanel
			// 
			resources.ApplyResources(this.topPanel, "topPanel");
			// 
			// chkGovCloud
			// 
			resources.ApplyResources(this.chkGovCloud, "chkGovCloud");
			this.chkGovCloud.Name = "chkGovCloud";
			this.chkGovCloud.UseVisualStyleBackColor = true;
			// 
			// txtSecurityKey
			// 
			resources.ApplyResources(this.txtSecurityKey, "txtSecurityKey");
			this.txtSecurityKey.Name = "txtSecurityKey";
			// 
			// lblSecurityKey
			// 
			resources.ApplyResources(this.lblSecurityKey, "lblSecurityKey");
			this.lblSecurityKey.Name = "lblSecurityKey";
			// 
			// txtAccessKey
			// 
			resources.ApplyResources(this.txtAccessKey, "txtAccessKey");
			this.txtAccessKey.Name = "txtAccessKey";
			// 
			// lblAccessKey
			// 
			resources.ApplyResources(this.lblAccessKey, "lblAccessKey");
			this.lblAccessKey.Name = "lblAccessKey";
			// 
			// lblServicePoint
			// 
			resources.ApplyResources(this.lblServicePoint, "lblServicePoint");
			this.lblServicePoint.Name = "lblServicePoint";
			// 
			// txtServicePoint
			// 
			resources.ApplyResources(this.txtServicePoint, "txtServicePoint");
			this.txtServicePoint.Name = "txtServicePoint";
			// 
			// S3Options
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "S3Options";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			this.panel.ResumeLayout(false);
			this.panel.PerformLayout();
			this.topPanel.ResumeLayout(false);
			this.topPanel.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
