/*
 * Edits one sync pair through the embedded PairOptions control and, on OK, commits the result to
 * the product settings. Assigning PairSettings before the dialog is shown marks it as editing an
 * existing pair; without that, OK appends the result as a new pair. On OK the dialog stays open if
 * the control refuses to apply. Otherwise it creates cloud folder and upload markers when the
 * control asks for a new sync folder, then saves the settings and sets DialogResult.OK itself.
 * Each Changed event from the control re-enables OK only while the control reports IsValid.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using TorbeRo.Base;
using TorbeRo.Box.Engine;

namespace TorbeRo.Box.TrayApp.Dialogs
{
	/// <summary>
	/// Summary description for PairSettingsDialog.
	/// </summary>
	[Obfuscation(Exclude = false, ApplyToMembers = true, StripAfterObfuscation = true)]
	public class PairSettingsDialog : BaseDialog
	{
		private PairSettings m_pairSettings;
		/// <summary>
		/// Starts true and is cleared only by the PairSettings setter, so a dialog opened without a
		/// pair adds a new one on OK.
		/// </summary>
		private bool m_isNewPair = true;
		private System.ComponentModel.IContainer components;
		private TorbeRo.Box.TrayApp.Controls.Options.PairOptions pairOptions;

		public PairSettings PairSettings
		{
			get { return m_pairSettings; }
			set
			{
				m_pairSettings = value;
				pairOptions.PairSettings = value;
				m_isNewPair = false;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public PairSettingsDialog()
		{
			InitializeComponent();
		}

		#region UI event handlers	
		private void btnOK_Click(object sender, EventArgs e)
		{
			if (!pairOptions.Apply())
			{
                // None keeps the modal form open so the user can correct the options.
                DialogResult = DialogResult.None;
				return;
			}
			// The settings are read back from the control, which is the only source when a new
			// pair was never passed in.
			m_pairSettings = pairOptions.PairSettings;
			m_pairSettings.StatusChanged = true;
			if (m_isNewPair)
			{
				// Only a pair created in this dialog is appended; an edited pair is not added a
				// second time.
				ProductSettings.Instance.PairSettings.Add(m_pairSettings);
			}
			if (pairOptions.NeedCreateNewSyncFolder)
			{
				// The account is looked up by the string form of the pair's AccountID.
				var accountSettings = ProductSettings.RegisteredAccounts.GetById(m_pairSettings.AccountID.ToString());
				SyncManager.CreateFolderMarker(m_pairSettings.CloudFolder, accountSettings);
				SyncManager.CreateUploadMarker(m_pairSettings.CloudFolder, accountSettings);
			}
			// Saving comes after the add and the StatusChanged flag so both are persisted.
			ProductSettings.Save();
			DialogResult = DialogResult.OK;
		}

		private void PairSettingsDialog_Load(object sender, EventArgs e)
		{
			pairOptions.Init();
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
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PairSettingsDialog));
			this.pairOptions = new TorbeRo.Box.TrayApp.Controls.Options.PairOptions();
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
			// pairOptions
			// 
			resources.ApplyResources(this.pairOptions, "pairOptions");
			this.pairOptions.Name = "pairOptions";
			this.pairOptions.Changed += new System.EventHandler(this.pairOptions_Changed);
			// 
			// PairSettingsDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pairOptions);
			this.Name = "PairSettingsDialog";
			this.Load += new System.EventHandler(this.PairSettingsDialog_Load);
			this.Controls.SetChildIndex(this.ButtonsPanel, 0);
			this.Controls.SetChildIndex(this.pairOptions, 0);
			this.ButtonsPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Methods
		private void pairOptions_Changed(object sender, EventArgs e)
		{
			btnOK.Enabled = pairOptions.IsValid;
		}
		#endregion
	}
}
