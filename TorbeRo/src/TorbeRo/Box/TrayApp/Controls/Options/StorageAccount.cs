/*
 * Lets the user choose a cloud storage type, hosts the matching account settings control, and on
 * Apply checks the account in the background before saving it. Picking a type in cmbCloudTypes, or
 * assigning AccountSettings, goes through SetCloudType, which replaces the hosted
 * BaseAccountOptions control and forwards its Changed event. Apply starts a BackgroundWorker that
 * lists existing synchronizations and creates the cloud folder, while a modal progress dialog
 * blocks. The completion handler closes that dialog with Yes on success. Only after that does
 * Apply write the account and pair settings into slot 0 of their collections and save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using TorbeRo.Base;
using TorbeRo.Box.TrayApp.Controls.Options.Accounts;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp.Utils;
using System.ComponentModel;
using TorbeRo.Box.TrayApp.Dialogs;
using TorbeRo.Box.TrayApp.Properties;

namespace TorbeRo.Box.TrayApp.Controls.Options
{
    using Resources = TorbeRo.Box.TrayApp.Properties.Resources;

    [System.Reflection.Obfuscation]
    public partial class StorageAccount : BaseOptions
    {
        /// <summary>
        /// Set while the combo box is bound in FillCloudTypes, so the SelectedIndexChanged raised
        /// by data binding does not build a settings control before the list is complete.
        /// </summary>
        private bool m_isSkipCloudTypeChanged;
        /// <summary>
        /// The per-type account control currently shown in optionsPanel; SetCloudType replaces it,
        /// and IsValid, Apply and SetFocusToInvalidControl all delegate to it.
        /// </summary>
        protected BaseAccountOptions m_accountOptionsControl = null;
        protected SolleToAccountSettings m_accountSettings = null;

        /// <summary>
        /// Gets or sets the account settings.
        /// </summary>
        /// <value>The account settings.</value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Localizable(false)]
        public SolleToAccountSettings AccountSettings
        {
            get { return m_accountSettings; }
            // value must not be null, because its Settings are read. The combo box and picture
            // show the stored cloud type without building a control through their handler.
            // SetCloudType runs first because it creates a new control for the stored cloud type,
            // so the settings go to that new control and not to the one being discarded.
            set {
                m_accountSettings = value;
                m_isSkipCloudTypeChanged = true;
                cmbCloudTypes.SelectedItem = CloudStorageHelper.StoragesResources[value.Settings.CloudType];
                pictureCloudType.Image = ((StorageResources)cmbCloudTypes.SelectedItem).Image32;
                m_isSkipCloudTypeChanged = false;
                SetCloudType(value.Settings.CloudType); 
                m_accountOptionsControl.AccountSettings = m_accountSettings;
            }
        }

        BackgroundWorker m_worker;
        private ErrorForm m_progressForm;

        public override bool IsValid
        {
            get
            {
                // Validation belongs to the hosted control; its message is copied into
                // m_errorMessage so the page reports the same error.
                bool ret = m_accountOptionsControl.IsValid;
                m_errorMessage = m_accountOptionsControl.ErrorMessage;
                return ret;
            }
        }

        public StorageAccount()
        {
            InitializeComponent();
            IsTopPanelVisible = false;
            // In the designer the cloud type list is not filled, so no settings control is created
            // there.
            if (DesignModeDetector.IsInDesignMode(this)) return;
            FillCloudTypes();
        }

        public override void Init()
        {
            // m_skipOnChanged stays set while saved values are loaded and is cleared only at the
            // end. Only the first registered account is loaded, as a copy that Apply saves and Cancel
            // drops; with none, the control chosen by FillCloudTypes stays.
            m_skipOnChanged = true;
            base.Init();

            if(ProductSettings.RegisteredAccounts.CBSettingsCollection.Count > 0)
                AccountSettings = (SolleToAccountSettings)ProductSettings.RegisteredAccounts.CBSettingsCollection[0].Clone();

            m_skipOnChanged = false;
        }

        public override void SetFocusToInvalidControl()
        {
            m_accountOptionsControl.SetFocusToInvalidControl();
        }

        /// <summary>
        /// Runs on the worker thread. e.Argument is the two-element array built in Apply: account
        /// settings, then pair settings. Cancellation is only checked after the calls return, so a
        /// cancel request does not interrupt them.
        /// </summary>
        private void m_worker_checkConnection(object sender, DoWorkEventArgs e)
        {
            ImageHelpers.Initialize();

            BackgroundWorker worker = (BackgroundWorker)sender;
            try
            {
                // check if the account is valid and create system folder.
                SolleToAccountSettings accountSettings = ((object[]) e.Argument)[0] as SolleToAccountSettings;
                PairSettings pairSettings = ((object[]) e.Argument)[1] as PairSettings;

                List<string> existingSynchronizations = SyncManager.ListBucketFolders(accountSettings);
                // Folders are created only when no existing synchronization already has the pair's
                // Name; if the name is found, nothing is created and the run counts as a success.
                if (!existingSynchronizations.Contains(pairSettings.Name))
                {
                    if (SyncManager.CreateFolderMarker(pairSettings.CloudFolder, accountSettings) == 0
                        || SyncManager.CreateUploadMarker(pairSettings.CloudFolder, accountSettings) == 0)
                        throw new Exception("Could not create the cloud folder " + pairSettings.Name);
                }

                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error of listing an existing syncronizations", ex);
                // The exception is handed to RunWorkerCompleted through e.Result instead of being
                // thrown, where its type marks the run as failed.
                e.Result = ex;
            }

            // Checked again outside the try so a cancel requested while an exception was handled
            // still marks the run cancelled.
            if (worker.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        private void m_worker_RunWorkerCompleted(object sender,RunWorkerCompletedEventArgs e)
        {
            // Cancelled is tested first: reading e.Result of a cancelled run throws, and Apply has
            // already returned false by then. A run asked to stop after its work ended is dropped
            // too, since its dialog is closed.
            if (e.Cancelled || ((BackgroundWorker)sender).CancellationPending)
                return;
            if (e.Result is Exception)
            {
                // If the page is no longer on a form or the dialog is not shown, the error is not
                // passed to the dialog. The page itself may sit on a tab that is not selected.
                if (FindForm() == null)
                    return;
                if (!m_progressForm.Visible)
                    return;
                m_progressForm.ShowResult(e.Result);
            }
            else
            {
                // Setting DialogResult on the modal progress form closes it, so ShowDialog in
                // Apply returns Yes and saving proceeds.
                m_progressForm.DialogResult = DialogResult.Yes;
            }
        }

        public override bool Apply()
        {
            // The new settings come from the hosted control; the first stored pair, or a default
            // one when none exists, is linked to this account through AccountID.
            SolleToAccountSettings settings = m_accountOptionsControl.GetSettings();
            PairSettings pairSettings;
            if (ProductSettings.Instance.PairSettings.Count < 1)
                pairSettings = ProductSettings.GetDefaultPairSettings();
            else
                pairSettings = ProductSettings.Instance.PairSettings[0].Clone() as PairSettings;
            pairSettings.AccountID = new Guid(settings.Settings.ID);
            
            m_progressForm = new ErrorForm();
            m_progressForm.SetIcon(Resources.BrileDor32);
            m_progressForm.SetMessageText("Connecting...");
            m_progressForm.SetProgressVisible(true);
            m_progressForm.DetailsButtonVisible = false;
            m_progressForm.SetAbortButtonVisible(false);
            // The dialog's OK button is relabelled as Cancel, so an OK result below means the user
            // cancelled.
            m_progressForm.SetOkButtonText(Resources.strCancel);
            m_progressForm.CenterAbortButton();

            m_worker = new BackgroundWorker();
            m_worker.DoWork += m_worker_checkConnection;
            m_worker.WorkerSupportsCancellation = true;
            m_worker.RunWorkerCompleted += m_worker_RunWorkerCompleted;
            m_worker.RunWorkerAsync(new object[2]{ settings, pairSettings });

            // Blocks here until the completion handler or the user closes the dialog.
            DialogResult result = m_progressForm.ShowDialog(this);
            m_progressForm.Dispose();
            if (result != DialogResult.Yes)
            {
                // Cancel, Close after an error or the window's close box: the worker is only asked
                // to stop; nothing is saved and Apply reports failure.
                m_worker.CancelAsync();
                return false;
            }

            // Only Yes from the completion handler falls through to saving. Only slot 0 of each
            // collection is used: it is added when the collection is empty and replaced otherwise.
            if(ProductSettings.RegisteredAccounts.CBSettingsCollection.Count < 1)
                ProductSettings.RegisteredAccounts.CBSettingsCollection.Add(settings);
            else
                ProductSettings.RegisteredAccounts.CBSettingsCollection[0] = settings;

            if (ProductSettings.Instance.PairSettings.Count < 1)
                ProductSettings.Instance.PairSettings.Add(pairSettings);
            else
                ProductSettings.Instance.PairSettings[0] = pairSettings;
            ProductSettings.Save();
            return base.Apply();
        }

        public void SetCloudType(CloudType cloudType,Boolean showTopPanel = false)
        {
            // The control type comes from CloudStorageHelper.StoragesResources and is created with
            // Activator, so it needs a parameterless constructor and must derive from
            // BaseAccountOptions.
            Type controlType = CloudStorageHelper.StoragesResources[cloudType].SettingsControlType;
            SuspendLayout();
            
            // The old control is unhooked so it cannot raise Changed for this page after it is
            // removed, and disposed with its handles.
            if (m_accountOptionsControl != null)
            {
                m_accountOptionsControl.Changed -= m_accountOptionsControl_Changed;
                m_accountOptionsControl.Dispose();
            }
            m_accountOptionsControl = (BaseAccountOptions)Activator.CreateInstance(controlType);
            m_accountOptionsControl.AccountCloudType = cloudType;
            m_accountOptionsControl.IsTopPanelVisible = showTopPanel;
            m_accountOptionsControl.Changed += m_accountOptionsControl_Changed;


            optionsPanel.Controls.Clear();
            optionsPanel.Controls.Add(m_accountOptionsControl);
            m_accountOptionsControl.Padding = new Padding(0);
            m_accountOptionsControl.Dock = DockStyle.Fill;
            
            ResumeLayout();
            // Raised once after the swap so the page reports the type change as an edit.
            m_accountOptionsControl_Changed(this, EventArgs.Empty);
        }

        private void FillCloudTypes()
        {
            List<StorageResources> storageResources = new List<StorageResources>();
            // Storage types appear in the order StoragesResources enumerates them.
            m_isSkipCloudTypeChanged = true;
            foreach (KeyValuePair<CloudType, StorageResources> p in CloudStorageHelper.StoragesResources)
            {
                storageResources.Add(p.Value);
            }
            cmbCloudTypes.DataSource = storageResources;
            cmbCloudTypes.DisplayMember = "DisplayName";
            m_isSkipCloudTypeChanged = false;
            // With the flag cleared, this explicit call builds the control for the initially
            // selected type exactly once.
            cmbCloudTypes_SelectedIndexChanged(this, EventArgs.Empty);
        }

        private void cmbCloudTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_isSkipCloudTypeChanged)
                return;
            pictureCloudType.Image = ((StorageResources)cmbCloudTypes.SelectedItem).Image32;
            SetCloudType(((StorageResources)cmbCloudTypes.SelectedItem).CloudType);
            // Only a user choice of type initializes the new control; the AccountSettings setter
            // fills it with settings instead.
            m_accountOptionsControl.Init();
        }
        protected void m_accountOptionsControl_Changed(object sender, EventArgs e)
        {
            OnChanged();
        }
    }
}
