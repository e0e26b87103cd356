/*
 * Adds a cloud storage account, extending the edit-account dialog with a cloud-type combo box. The
 * constructor binds the combo to the entries of CloudStorageHelper.StoragesResources while a flag
 * mutes the selection handler, then calls the handler once so the first type is applied. Each
 * applied selection updates the picture, calls SetCloudType and reinitializes the options control.
 * OK applies the options, appends the resulting settings to the registered accounts and saves
 * product settings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using TorbeRo.Base;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp.Utils;
using TorbeRo.Box.TrayApp.Properties;
namespace TorbeRo.Box.TrayApp.Dialogs
{
    [System.Reflection.Obfuscation]
    public class AddStorageAccount : EditStorageAccount
    {
        #region Private Members

        /// <summary>
        /// Set while the combo's data source is bound, because binding can raise
        /// SelectedIndexChanged before the list is ready.
        /// </summary>
        private bool m_isSkipCloudTypeChanged = false;
        #endregion Private Members

        #region Constructor

        public AddStorageAccount()
        {
            // 
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // The designer lacks the runtime cloud data, so filling the combo is skipped there.
            if (DesignModeDetector.IsInDesignMode(this))
            {
                return;
            }

            FillCloudTypes();
        }
        /// <summary>
        /// Fill the cloud type combo.
        /// </summary>
        private void FillCloudTypes()
        {
            List<StorageResources> list = new List<StorageResources>();
            m_isSkipCloudTypeChanged = true;
            // Dictionary entries are copied into a list in enumeration order; that order sets the
            // combo's default first item.
            foreach (var value in CloudStorageHelper.StoragesResources)
            {
                list.Add(value.Value);
            }
           
            cmbCloudTypes.DataSource = list;
            
            cmbCloudTypes.DisplayMember = "DisplayName";
            m_isSkipCloudTypeChanged = false;
            // With the flag cleared, the handler runs by hand so the initial selection is applied
            // exactly once.
            cmbCloudTypes_SelectedIndexChanged(this, EventArgs.Empty);
        }
        #endregion Constructor

        #region Methods

        #region Methods - Evcnt Handlers (Processing)

        #region Methods - Evcnt Handlers (Processing) - Servers Tab
        /// <summary>
        /// Applies selected cloud type
        /// </summary>
        private void cmbCloudTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_isSkipCloudTypeChanged) 
            {
                return;
            }
            pictureCloudType.Image = ((StorageResources)cmbCloudTypes.SelectedItem).Image32;
            SetCloudType(((StorageResources)cmbCloudTypes.SelectedItem).CloudType, false);
            // Init runs after the type is set, on every applied selection.
            m_accountOptionsControl.Init();
        }
        #endregion Methods - Servces Tab

        #endregion Methods - Evcnt Handlers (Processing)

        protected override void btnOK_Click(object sender, EventArgs e)
        {
            // Apply must run before AccountSettings is read so the entered values are included;
            // each click appends one more entry before saving.
            m_accountOptionsControl.Apply();
            m_accountSettings = m_accountOptionsControl.AccountSettings;
            ProductSettings.RegisteredAccounts.CBSettingsCollection.Add(m_accountSettings);
            ProductSettings.Save();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The picture's designer image is only a default; the selection handler replaces it at
        /// runtime, and DropDownList keeps the combo to list entries.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddStorageAccount));
            this.cloudTypePanel = new System.Windows.Forms.Panel();
            this.pictureCloudType = new System.Windows.Forms.PictureBox();
            this.lblCloudType = new System.Windows.Forms.Label();
            this.cmbCloudTypes = new System.Windows.Forms.ComboBox();
            this.ButtonsPanel.SuspendLayout();
            this.cloudTypePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCloudType)).BeginInit();
            this.SuspendLayout();
            // 
            // optionsPanel
            // 
            resources.ApplyResources(this.optionsPanel, "optionsPanel");
            // 
            // ButtonsPanel
            // 
            resources.ApplyResources(this.ButtonsPanel, "ButtonsPanel");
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
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cloudTypePanel);
            this.Name = "AddStorageAccount";
            this.Controls.SetChildIndex(this.cloudTypePanel, 0);
            this.Controls.SetChildIndex(this.ButtonsPanel, 0);
            this.Controls.SetChildIndex(this.optionsPanel, 0);
            this.ButtonsPanel.ResumeLayout(false);
            this.cloudTypePanel.ResumeLayout(false);
            this.cloudTypePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCloudType)).EndInit();
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel cloudTypePanel;
        private System.Windows.Forms.PictureBox pictureCloudType;
        private System.Windows.Forms.Label lblCloudType;
        private System.Windows.Forms.ComboBox cmbCloudTypes;
        #endregion Methods
    }
}
