/*
 * Shows the folder pairs from ProductSettings in a read-only grid backed by a DataTable, one row
 * per pair. Each row holds the account icon, a three-line caption, the PairSettings object and its
 * cloud type. The buttons act on the single selected row, and SelectionChanged enables them from
 * that pair's Active flag. Enable, disable and remove change the pair and call
 * ProductSettings.Save. The whole table is rebuilt on Init and whenever the pair collection raises
 * PairSettingsCollectionChanged. That subscription is made in the constructor and dropped in
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using ContentAlignment = System.Drawing.ContentAlignment;

using TorbeRo.Base;
using TorbeRo.Box.Engine;
using TorbeRo.Client.Options;

using TorbeRo;

using TorbeRo.Box.TrayApp.Dialogs;
using TorbeRo.Box.TrayApp.Properties;
using System.Reflection;

namespace TorbeRo.Box.TrayApp.Controls.Options
{
	[Obfuscation]
	public class Folders : BaseOptions
	{
		#region Internal logic

		/// <summary>
		/// Column names matter: CloudImage and Path feed the designer columns through
		/// DataPropertyName. The handlers read the "Settings" cells back to get the PairSettings.
		/// </summary>
		private readonly DataTable m_dataSource;

		#region Public properties

		public bool RestartService
		{
			get { return m_isRestartService; }
		}

		#endregion

		#region Ctor

		public Folders()
		{
			InitializeComponent();

			m_dataSource = new DataTable();
			m_dataSource.Columns.Add("CloudImage", typeof(Image));
			m_dataSource.Columns.Add("Path", typeof(String));
			m_dataSource.Columns.Add("Settings", typeof(PairSettings));
            m_dataSource.Columns.Add("CloudType", typeof(TorbeRo.Base.CloudType));

            // ProductSettings.Instance outlives this control, so this handler keeps the control
            // reachable until Dispose unsubscribes it.
            ProductSettings.Instance.PairSettingsCollectionChanged += Instance_PairSettingsCollectionChanged;
		}

        void Instance_PairSettingsCollectionChanged(object sender, EventArgs e)
        {
            FillFoldersList();
        }

		#endregion

		#endregion

		#region Base class overrides

		public override void Init()
		{
			FillFoldersList();
		}

		#endregion

		#region Private methods

        private String PairToString(PairSettings pairSettings, Settings settings)
		{
			String format = "{0}" +
							Environment.NewLine +
							"Local Folder: {1}"+
							Environment.NewLine +
                            "Cloud Account: {2}";

			// Example: a pair "Docs" on account "Backup" gives "Docs", "Local Folder: <shortened
			// path>" and "Cloud Account: Backup" on three lines. With no account, the last line
			// ends after the colon.
			return String.Format(format, pairSettings.Name, ImageHelpers.ShortenPath(pairSettings.LocalFolder), settings != null ? settings.Name : String.Empty);
		}

		private void AddToGrid(PairSettings pairSettings)
		{
		    try
		    {
		        Settings settings;
                // GetAccountIcon returns the icon and also hands back the pair's account settings
                // through the out parameter.
                Image image = ImageHelpers.GetAccountIcon(pairSettings, out settings);
                m_dataSource.Rows.Add(
                    new object[]
                        {image,
                         PairToString(pairSettings, settings),
                         pairSettings,
                         settings != null ? settings.CloudType : CloudType.NotDefined});
		    }
		    catch (Exception ex)
		    {

		        // The failure is logged and no row is added, so one bad pair does not stop the
		        // rest of the list.
		        Log.Error("MappedDrives.AddToGrid error.", ex);
		    }
		}

		private void FillFoldersList()
		{
			// Clear the list and update the grid
			m_dataSource.Clear();
			// All rows are gone, so nothing is selected and every pair-specific button is
			// disabled.
			EnableButtonsForSelectedPair(false);

			// Fill the grid view
			Settings settings;
			foreach (PairSettings pairSettings in ProductSettings.Instance.PairSettings)
			{
				// The ?. yields null when no registered account has this id. Such pairs are logged
				// and left out of the grid.
				settings = ProductSettings.RegisteredAccounts.GetById(pairSettings.AccountID.ToString())?.Settings;

				if (settings == null)
				{
					Log.InfoFormat("Could not find account with Id {0} for pair {1}", pairSettings.AccountID, pairSettings.Name);
					continue;
				}

				AddToGrid(pairSettings);
			}

			dataGridView.DataSource = m_dataSource;
			// Settings and CloudType have no designer column, so the grid auto-generates columns
			// for them at indices 4 and 5. They are hidden so that only the icon and the caption
			// show.
			if (dataGridView.Columns.Count > 4)
			{
				dataGridView.Columns[4].Visible = false;
				dataGridView.Columns[5].Visible = false;
			}
		}

		private void EnableButtonsForSelectedPair(bool enabled)
		{
			btnEdit.Enabled = enabled;
			btnRemove.Enabled = enabled;
			btnEnable.Enabled = enabled;
			btnDisable.Enabled = enabled;
			btnExplore.Enabled = enabled;
			btnSync.Enabled = enabled;
		}

		/// <summary>
		/// The Active flag is changed on the shared PairSettings object and persisted at once. The
		/// icon is recomputed from the updated pair, and the buttons are set the same way
		/// SelectionChanged would set them.
		/// </summary>
		private void EnablePair(DataGridViewRow dataRow, Boolean enable)
        {
            PairSettings pairSettings = (PairSettings)dataRow.Cells["Settings"].Value;

			pairSettings.Active = enable;
			ProductSettings.Save();

            Settings settings;
            Image image = ImageHelpers.GetAccountIcon(pairSettings, out settings);

            dataRow.Cells["clmCloudType"].Value = image;

		    btnEnable.Enabled = !enable;
		    btnDisable.Enabled = enable;
            btnSync.Enabled = enable;
        }

		#endregion

		#region Form controls events

		private void btnAdd_Click(object sender, EventArgs e)
		{
            PairSettingsDialog dialog = new PairSettingsDialog();
			// A cancelled dialog leaves the grid unchanged. Unlike FillFoldersList, the new pair
			// is added even if its account is unknown, with an empty account line and
			// CloudType.NotDefined.
			if (dialog.ShowDialog(this) != DialogResult.OK) return;

            AddToGrid(dialog.PairSettings);
			dataGridView.Update();
		}

		private void btnEdit_Click(object sender, EventArgs e)
		{
			PairSettingsDialog dialog = new PairSettingsDialog();

			// Index 0 is the only selection possible, because MultiSelect is off with full-row
			// selection and the button is disabled when nothing is selected.
			DataGridViewRow row = dataGridView.SelectedRows[0];
			dialog.PairSettings = (PairSettings)row.Cells["Settings"].Value;

			if (dialog.ShowDialog(this) != DialogResult.OK) return;

			PairSettings pairSettings = dialog.PairSettings;

            Settings accountSettings;
            Image image = ImageHelpers.GetAccountIcon(pairSettings, out accountSettings);

            // If the edited pair's account cannot be found, the row keeps its old icon and text.
            if (accountSettings == null) return;

			row.Cells["clmCloudType"].Value = image;
			row.Cells["clmPath"].Value = PairToString(pairSettings, accountSettings);
            row.Cells["CloudType"].Value = accountSettings != null ? accountSettings.CloudType : CloudType.NotDefined;

			// Re-running the selection handler refreshes the Enable, Disable and Sync buttons for
			// the edited pair's Active state.
			dataGridView_SelectionChanged(this, EventArgs.Empty);
		}

		private void btnRemove_Click(object sender, EventArgs e)
		{
			DataGridViewRow dataRow = dataGridView.SelectedRows[0];

		    var pairSettings = (PairSettings) dataRow.Cells["Settings"].Value;

		    // The pair is removed from the settings collection and saved before its row leaves the
		    // grid.
		    ProductSettings.Instance.PairSettings.Remove(pairSettings);
            ProductSettings.Save();

			dataGridView.Rows.Remove(dataRow);
		}

	    private void btnEnable_Click(object sender, EventArgs e)
        {
            EnablePair(dataGridView.SelectedRows[0], true);
        }

	    private void btnDisable_Click(object sender, EventArgs e)
        {
            EnablePair(dataGridView.SelectedRows[0], false);
        }

        private void btnExplore_Click(object sender, EventArgs e)
        {
            DataGridViewRow dataRow = dataGridView.SelectedRows[0];
            var pairSettings = (PairSettings)dataRow.Cells["Settings"].Value;

            string localFolder = pairSettings.LocalFolder;
            try
            {
                // Process.Start on a folder path opens it in the shell. Any failure is logged and
                // shown to the user, not thrown.
                Process.Start(localFolder);
            }
            catch (Exception ex)
            {
                Log.Error(String.Format("Explore drive. Path='{0}'", localFolder), ex);

                ErrorForm.ShowErrorDialogOnOwner(this, "Error exploring local folder.", ex);
            }
        }

        private void btnSync_Click(object sender, EventArgs e)
        {
        }

	    private void dataGridView_SelectionChanged(object sender, EventArgs e)
		{
			// With no selected row there is no pair to act on, so every pair button is turned off.
			if (dataGridView.SelectedRows.Count <= 0) 
			{
				EnableButtonsForSelectedPair(false);
				return;
			}

			DataGridViewRow dataGridViewRow = dataGridView.SelectedRows[0];

            btnEdit.Enabled = true;
		    btnRemove.Enabled = true;
		    btnExplore.Enabled = true;

			PairSettings pairSettings = (PairSettings)dataGridViewRow.Cells["Settings"].Value;

            // Enable is offered only for an inactive pair; Disable and Sync only for an active
            // one.
            btnEnable.Enabled = !pairSettings.Active;
            btnDisable.Enabled = pairSettings.Active;
            btnSync.Enabled = pairSettings.Active;
		}

        private void lnkImportSyncFolders_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var importForm = new ImportSyncFolders();
            // The import dialog is modal, and its result is not checked here.
            importForm.ShowDialog(this);
        }

		#endregion

		#region Component Designer generated code

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.DataGridView dataGridView;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnEdit;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Panel drivesPanel;
		private System.Windows.Forms.DataGridViewImageColumn clmCloudType;
		private System.Windows.Forms.DataGridViewTextBoxColumn clmPath;
		private System.Windows.Forms.DataGridViewTextBoxColumn clmDriveLetter;
		private System.Windows.Forms.DataGridViewCheckBoxColumn clmIsMapped;
		private System.Windows.Forms.Button btnEnable;
		private System.Windows.Forms.Button btnDisable;
		private System.Windows.Forms.Button btnExplore;
		private System.Windows.Forms.Button btnSync;
		private System.Windows.Forms.LinkLabel lnkImportSyncFolders;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			// Detaching from the singleton's event stops it from calling FillFoldersList on a
			// disposed control.
			if (disposing)
				ProductSettings.Instance.PairSettingsCollectionChanged -= Instance_PairSettingsCollectionChanged;
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Folders));
			System.Windows.Forms.DataGridViewCellStyle rowsCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
			this.dataGridView = new System.Windows.Forms.DataGridView();
			this.clmCloudType = new System.Windows.Forms.DataGridViewImageColumn();
			this.clmPath = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.clmDriveLetter = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.clmIsMapped = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnEdit = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.drivesPanel = new System.Windows.Forms.Panel();
			this.btnSync = new System.Windows.Forms.Button();
			this.btnExplore = new System.Windows.Forms.Button();
			this.btnDisable = new System.Windows.Forms.Button();
			this.btnEnable = new System.Windows.Forms.Button();
			this.lnkImportSyncFolders = new System.Windows.Forms.LinkLabel();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			this.panel.SuspendLayout();
			this.topPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.drivesPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// pictureBox
			// 
			this.pictureBox.Image = Properties.Resources.SyncFolders32;
			resources.ApplyResources(this.pictureBox, "pictureBox");
			// 
			// lblDescription
			// 
			resources.ApplyResources(this.lblDescription, "lblDescription");
			// 
			// panel
			// 
			this.panel.Controls.Add(this.drivesPanel);
			this.panel.Controls.Add(this.lnkImportSyncFolders);
			resources.ApplyResources(this.panel, "panel");
			// 
			// dataGridView
			// 
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.dataGridView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.dataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.SingleHorizontal;
			this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.dataGridView.ColumnHeadersVisible = false;
			this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
				this.clmCloudType,
				this.clmPath,
				this.clmDriveLetter,
				this.clmIsMapped});
			this.dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.dataGridView.MultiSelect = false;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.ReadOnly = true;
			this.dataGridView.RowHeadersVisible = false;
			rowsCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dataGridView.RowsDefaultCellStyle = rowsCellStyle;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView_SelectionChanged);
			// 
			// clmCloudType
			// 
			this.clmCloudType.DataPropertyName = "CloudImage";
			this.clmCloudType.FillWeight = 19.00507F;
			this.clmCloudType.Name = "clmCloudType";
			this.clmCloudType.ReadOnly = true;
			this.clmCloudType.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			// 
			// clmPath
			// 
			this.clmPath.DataPropertyName = "Path";
			this.clmPath.FillWeight = 142.0552F;
			this.clmPath.Name = "clmPath";
			this.clmPath.ReadOnly = true;
			// 
			// clmDriveLetter
			// 
			this.clmDriveLetter.DataPropertyName = "DriveLetter";
			this.clmDriveLetter.FillWeight = 24.94954F;
			this.clmDriveLetter.Name = "clmDriveLetter";
			this.clmDriveLetter.ReadOnly = true;
			resources.ApplyResources(this.clmDriveLetter, "clmDriveLetter");
			// 
			// clmIsMapped
			// 
			this.clmIsMapped.DataPropertyName = "Enabled";
			this.clmIsMapped.FillWeight = 21.99019F;
			this.clmIsMapped.Name = "clmIsMapped";
			this.clmIsMapped.ReadOnly = true;
			resources.ApplyResources(this.clmIsMapped, "clmIsMapped");
			// 
			// btnAdd
			// 
			resources.ApplyResources(this.btnAdd, "btnAdd");
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.UseVisualStyleBackColor = true;
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnEdit
			// 
			resources.ApplyResources(this.btnEdit, "btnEdit");
			this.btnEdit.Name = "btnEdit";
			this.btnEdit.UseVisualStyleBackColor = true;
			this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
			// 
			// btnRemove
			// 
			resources.ApplyResources(this.btnRemove, "btnRemove");
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.UseVisualStyleBackColor = true;
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// drivesPanel
			// 
			this.drivesPanel.Controls.Add(this.btnSync);
			this.drivesPanel.Controls.Add(this.btnExplore);
			this.drivesPanel.Controls.Add(this.btnDisable);
			this.drivesPanel.Controls.Add(this.btnEnable);
			this.drivesPanel.Controls.Add(this.dataGridView);
			this.drivesPanel.Controls.Add(this.btnAdd);
			this.drivesPanel.Controls.Add(this.btnEdit);
			this.drivesPanel.Controls.Add(this.btnRemove);
			resources.ApplyResources(this.drivesPanel, "drivesPanel");
			this.drivesPanel.Name = "drivesPanel";
			// 
			// btnSync
			// 
			resources.ApplyResources(this.btnSync, "btnSync");
			this.btnSync.Name = "btnSync";
			this.btnSync.UseVisualStyleBackColor = true;
			this.btnSync.Click += new System.EventHandler(this.btnSync_Click);
			// 
			// btnExplore
			// 
			resources.ApplyResources(this.btnExplore, "btnExplore");
			this.btnExplore.Name = "btnExplore";
			this.btnExplore.UseVisualStyleBackColor = true;
			this.btnExplore.Click += new System.EventHandler(this.btnExplore_Click);
			// 
			// btnDisable
			// 
			resources.ApplyResources(this.btnDisable, "btnDisable");
			this.btnDisable.Name = "btnDisable";
			this.btnDisable.UseVisualStyleBackColor = true;
			this.btnDisable.Click += new System.EventHandler(this.btnDisable_Click);
			// 
			// btnEnable
			// 
			resources.ApplyResources(this.btnEnable, "btnEnable");
			this.btnEnable.Name = "btnEnable";
			this.btnEnable.UseVisualStyleBackColor = true;
			this.btnEnable.Click += new System.EventHandler(this.btnEnable_Click);
			// 
			// lnkImportSyncFolders
			// 
			resources.ApplyResources(this.lnkImportSyncFolders, "lnkImportSyncFolders");
			this.lnkImportSyncFolders.Name = "lnkImportSyncFolders";
			this.lnkImportSyncFolders.TabStop = true;
			this.lnkImportSyncFolders.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkImportSyncFolders_LinkClicked);
			// 
			// Folders
			// 
			this.Name = "Folders";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			this.panel.ResumeLayout(false);
			this.topPanel.ResumeLayout(false);
			this.topPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.drivesPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
