/*
 * Hosts the option pages for accounts, sync, proxy and logging on the base tab form, lets callers
 * open a given page, and writes settings through ProductSettings.Save on Apply or OK. The
 * constructor drops the general and advanced tabs, so the Folders control placed on the general
 * tab is not shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TorbeRo.Base;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp.Controls.Options;

namespace TorbeRo.Box.TrayApp.Dialogs
{
	/// <summary>
	/// Summary description for OptionsDialog.
	/// </summary>
	[Obfuscation(Exclude = false, ApplyToMembers = true, StripAfterObfuscation = true)]
	public class OptionsDialog : BaseTabForm
	{
		/// <summary>
		/// Values passed to SelectPage to choose the tab that opens.
		/// </summary>
		public enum OptionsPage
		{
			Accounts = 0,
			SyncOptions = 1,
			Proxy = 2,
			Logging = 3,
		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TabPage tabPageProxy;
		private System.Windows.Forms.TabPage tabPageAccounts;
		private System.Windows.Forms.TabPage tabPageLogging;
		private System.Windows.Forms.TabPage tabPageAdvanced;
		private TorbeRo.Box.TrayApp.Controls.Options.Folders folders1;
		private TorbeRo.Box.TrayApp.Controls.Options.ProxyOptions proxyOptions;
		private TorbeRo.Box.TrayApp.Controls.Options.LoggingOptions loggingOptions;
		private System.Windows.Forms.TabPage tabPageSyncOptions;
		private TorbeRo.Box.TrayApp.Controls.Options.SyncOptions syncOptions;
		private TorbeRo.Box.TrayApp.Controls.Options.StorageAccount storageAccount;
		
		/// <summary>
		/// Write-only; it forwards to the logging page to show or hide its diagnostic link.
		/// </summary>
		[Browsable(false), Localizable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ShowLinkToLog
		{
			set { loggingOptions.SetDiagnosticLinkVisible(value); }
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public OptionsDialog()
		{
            //
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Removed after InitializeComponent added them, so only the four option tabs remain
			// and SelectPage never targets the removed ones.
			tabControl.TabPages.Remove(tabGeneral);
			tabControl.TabPages.Remove(tabPageAdvanced);
		}

		public void SelectPage(OptionsPage tabPage)
		{
			switch (tabPage)
			{
				case OptionsPage.SyncOptions:
					tabControl.SelectedTab = tabPageSyncOptions;
					break;
				case OptionsPage.Proxy:
					tabControl.SelectedTab = tabPageProxy;
					break;
				case OptionsPage.Logging:
					tabControl.SelectedTab = tabPageLogging;
					break;
				case OptionsPage.Accounts:
				// Also catches values cast from integers outside the enum; for example,
				// (OptionsPage)7 opens Accounts.
				default:
					tabControl.SelectedTab = tabPageAccounts;
					break;
			}
		}

		#region UI Event Handlers

		/// <summary>
		/// Saves only when the base Apply(true) returns true, then disables Apply until something
		/// enables it again.
		/// </summary>
		private void btnApply_Click(object sender, EventArgs e)
		{
			if (Apply(true))
			{
				ProductSettings.Save();
				btnApply.Enabled = false;
			}
		}

		/// <summary>
		/// Saves and closes only when DialogResult is already OK at click time; otherwise it
		/// returns and leaves the form as it is.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			if (DialogResult != DialogResult.OK)
			{
				return;
			}

			ProductSettings.Save();
			Close();
		}

		/// <summary>
		/// Closes without saving; anything already applied was saved by the Apply handler.
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		#endregion

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsDialog));
			this.tabPageProxy = new System.Windows.Forms.TabPage();
			this.proxyOptions = new TorbeRo.Box.TrayApp.Controls.Options.ProxyOptions();
			this.tabPageAccounts = new System.Windows.Forms.TabPage();
			this.storageAccount = new TorbeRo.Box.TrayApp.Controls.Options.StorageAccount();
			this.tabPageLogging = new System.Windows.Forms.TabPage();
			this.loggingOptions = new TorbeRo.Box.TrayApp.Controls.Options.LoggingOptions();
			this.tabPageAdvanced = new System.Windows.Forms.TabPage();
			this.folders1 = new TorbeRo.Box.TrayApp.Controls.Options.Folders();
			this.tabPageSyncOptions = new System.Windows.Forms.TabPage();
			this.syncOptions = new TorbeRo.Box.TrayApp.Controls.Options.SyncOptions();
			this.tabControl.SuspendLayout();
			this.tabGeneral.SuspendLayout();
			this.ButtonsPanel.SuspendLayout();
			this.tabPageProxy.SuspendLayout();
			this.tabPageAccounts.SuspendLayout();
			this.tabPageLogging.SuspendLayout();
			this.tabPageSyncOptions.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabPageAccounts);
			this.tabControl.Controls.Add(this.tabPageSyncOptions);
			this.tabControl.Controls.Add(this.tabPageProxy);
			this.tabControl.Controls.Add(this.tabPageLogging);
			this.tabControl.Controls.Add(this.tabPageAdvanced);
			resources.ApplyResources(this.tabControl, "tabControl");
			this.tabControl.Controls.SetChildIndex(this.tabPageAdvanced, 0);
			this.tabControl.Controls.SetChildIndex(this.tabPageLogging, 0);
			this.tabControl.Controls.SetChildIndex(this.tabPageProxy, 0);
			this.tabControl.Controls.SetChildIndex(this.tabPageSyncOptions, 0);
			this.tabControl.Controls.SetChildIndex(this.tabPageAccounts, 0);
			this.tabControl.Controls.SetChildIndex(this.tabGeneral, 0);
			// 
			// tabGeneral
			// 
			this.tabGeneral.Controls.Add(this.folders1);
			resources.ApplyResources(this.tabGeneral, "tabGeneral");
			// 
			// btnApply
			// 
			resources.ApplyResources(this.btnApply, "btnApply");
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// bottomLine
			// 
			resources.ApplyResources(this.bottomLine, "bottomLine");
			// 
			// ButtonsPanel
			// 
			resources.ApplyResources(this.ButtonsPanel, "ButtonsPanel");
			// 
			// tabPageProxy
			// 
			this.tabPageProxy.Controls.Add(this.proxyOptions);
			resources.ApplyResources(this.tabPageProxy, "tabPageProxy");
			this.tabPageProxy.Name = "tabPageProxy";
			this.tabPageProxy.UseVisualStyleBackColor = true;
			// 
			// proxyOptions
			// 
			resources.ApplyResources(this.proxyOptions, "proxyOptions");
			this.proxyOptions.Name = "proxyOptions";
			// 
			// tabPageAccounts
			// 
			this.tabPageAccounts.Controls.Add(this.storageAccount);
			resources.ApplyResources(this.tabPageAccounts, "tabPageAccounts");
			this.tabPageAccounts.Name = "tabPageAccounts";
			this.tabPageAccounts.UseVisualStyleBackColor = true;
			// 
			// storageAccount
			// 
			resources.ApplyResources(this.storageAccount, "storageAccount");
			this.storageAccount.Name = "storageAccount";
			// 
			// tabPageLogging
			// 
			this.tabPageLogging.Controls.Add(this.loggingOptions);
			resources.ApplyResources(this.tabPageLogging, "tabPageLogging");
			this.tabPageLogging.Name = "tabPageLogging";
			this.tabPageLogging.UseVisualStyleBackColor = true;
			// 
			// loggingOptions
			// 
			resources.ApplyResources(this.loggingOptions, "loggingOptions");
			this.loggingOptions.Name = "loggingOptions";
			// 
			// tabPageAdvanced
			// 
			resources.ApplyResources(this.tabPageAdvanced, "tabPageAdvanced");
			this.tabPageAdvanced.Name = "tabPageAdvanced";
			this.tabPageAdvanced.UseVisualStyleBackColor = true;
			// 
			// folders1
			// 
			resources.ApplyResources(this.folders1, "folders1");
			this.folders1.Name = "folders1";
			// 
			// tabPageSyncOptions
			// 
			this.tabPageSyncOptions.Controls.Add(this.syncOptions);
			resources.ApplyResources(this.tabPageSyncOptions, "tabPageSyncOptions");
			this.tabPageSyncOptions.Name = "tabPageSyncOptions";
			this.tabPageSyncOptions.UseVisualStyleBackColor = true;
			// 
			// syncOptions
			// 
			resources.ApplyResources(this.syncOptions, "syncOptions");
			this.syncOptions.Name = "syncOptions";
			// 
			// OptionsDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "OptionsDialog";
			this.tabControl.ResumeLayout(false);
			this.tabGeneral.ResumeLayout(false);
			this.ButtonsPanel.ResumeLayout(false);
			this.tabPageProxy.ResumeLayout(false);
			this.tabPageAccounts.ResumeLayout(false);
			this.tabPageLogging.ResumeLayout(false);
			this.tabPageSyncOptions.ResumeLayout(false);
            this.ResumeLayout(false);
		}
		#endregion

	}
}
