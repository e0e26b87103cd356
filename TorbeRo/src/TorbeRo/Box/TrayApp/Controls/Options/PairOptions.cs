/*
 * Drives the page for adding or editing a pairing between a local folder and a cloud folder on a
 * registered account, and writes the result into a PairSettings object. For a new pairing, picking
 * an account starts a background worker that lists the cloud folders already on that account into
 * a combo box. The user then joins one of those folders or names a new one. In edit mode, entered
 * by assigning PairSettings before Init, only the local folder and the enable box can change.
 * Apply waits for any running listing, checks the paths through ProductSettings, and then copies
 * the fields into PairSettings.
 */
using System;
using System.Windows.Forms;
using TorbeRo.Base;
using TorbeRo.Box.TrayApp.Dialogs;
using System.ComponentModel;
using TorbeRo.Box.TrayApp.Properties;
using TorbeRo.Box.Engine;
using System.Reflection;
namespace TorbeRo.Box.TrayApp.Controls.Options
{
    using Resources = TorbeRo.Box.TrayApp.Properties.Resources;

    [Obfuscation]
    public class PairOptions : BaseOptions
    {
        #region Properties

        /// <summary>
        /// Holds the decoded cloud folder name; only the CloudFolder setter writes it, and Init
        /// reads it.
        /// </summary>
        private string m_existingCloudFolderName;

        /// <summary>
        /// Picks the name from the control that matches the mode: the read-only text box in edit
        /// mode, the combo box when joining, otherwise the new-folder text box. A disabled combo
        /// box means it is still loading or found nothing, so it gives an empty name rather than
        /// the placeholder text.
        /// </summary>
        private string DisplayName
        {
            get
            {
                if (m_isEditMode)
                {
                    return txtSynchronization.Text.Trim();
                }
                if (rdbExistingSync.Checked)
                {
                    if (!cmbExistingSync.Enabled)
                    {
                        return string.Empty;
                    }
                    return cmbExistingSync.Text.Trim();
                }
                return txtNewCloudFolder.Text.Trim();
            }
        }

        private string LocalFolder
        {
            get { return txtLocalFolder.Text.Trim(); }
            set { txtLocalFolder.Text = value; }
        }

        /// <summary>
        /// The getter passes DisplayName through StringCodec.EncodeBase64, and the setter decodes a
        /// stored value back into m_existingCloudFolderName, treating null as empty.
        /// </summary>
        private string CloudFolder
        {
            get { return StringCodec.EncodeBase64(DisplayName); }
            set
            {
                string name = value ?? string.Empty;
                m_existingCloudFolderName = StringCodec.DecodeBase64(name);
            }
        }

        private PairSettings m_pairSettings;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Localizable(false)]
        public PairSettings PairSettings
        {
            get
            {
                return m_pairSettings;
            }
            // Assigning a value, even null, switches the control into edit mode for good; nothing
            // resets the flag.
            set
            {
                m_pairSettings = value;
                m_isEditMode = true;
            }
        }

        bool m_isEditMode;

        [Browsable(false)]
        [Localizable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool NeedCreateNewSyncFolder
        {
            get
            {
                return rdbCreateNewSync.Checked;
            }
        }

        #endregion

        public PairOptions()
        {
            InitializeComponent();
        }

        public override void Init()
        {
            FillAccounts();

            // In edit mode FillAccounts did nothing more, because the account handler returns
            // early, so no listing is started here.
            if (PairSettings != null)
            {
                // edit existing path

                cmbAccounts.SelectedConnection = ProductSettings.RegisteredAccounts.GetById(PairSettings.AccountID.ToString());
                CloudFolder = PairSettings.CloudFolder;

                lblSyncronization.Visible = true;

                txtSynchronization.Text = m_existingCloudFolderName;
                txtSynchronization.Visible = true;

                // The join/create choice is hidden, and the single decoded name is put into the
                // combo box so it matches what DisplayName reads from the text box.
                syncPanel.Enabled = false;
                syncPanel.Visible = false;
                cmbAccounts.Enabled = false;
                rdbExistingSync.Checked = true;

                cmbExistingSync.Items.Clear();
                cmbExistingSync.Items.Add(m_existingCloudFolderName);
                cmbExistingSync.Text = m_existingCloudFolderName;

                LocalFolder = PairSettings.LocalFolder;

                chkEnable.Checked = PairSettings.Active;
            }
        }

        public override Boolean IsValid
        {
            get
            {
                // For a new pairing, syncPanel is enabled only while an account is selected.
                if (!syncPanel.Enabled && !m_isEditMode)
                    return false;
                if (string.IsNullOrEmpty(CloudFolder))
                    return false;
                if (CloudFolder == "/")
                    return false;
                if (string.IsNullOrEmpty(LocalFolder))
                    return false;
                return cmbAccounts.AccountIsSelected;
            }
        }

        private ErrorForm m_progressForm;

        public override bool Apply()
        {
            // A listing still running means the existing-folder list may be incomplete, so a modal
            // "Connecting..." box is shown, and a 2000 ms timer polls the worker until it
            // finishes.
            if (loadSyncWorker.IsBusy)
            {
                m_progressForm = new ErrorForm();
                m_progressForm.SetIcon(Resources.BrileDor32);
                m_progressForm.SetMessageText("Connecting...");
                m_progressForm.SetProgressVisible(true);
                m_progressForm.DetailsButtonVisible = false;
                m_progressForm.SetAbortButtonVisible(false);
                m_progressForm.SetOkButtonText(Resources.strCancel);
                m_progressForm.CenterAbortButton();
                Timer timer = new Timer();
                timer.Interval = 2000;
                timer.Tick += timer_Tick;
                timer.Start();
                DialogResult dialogResult = m_progressForm.ShowDialog(this);
                timer.Stop();
                timer.Dispose();
                m_progressForm.Dispose();
                // Only Yes, from the timer once the list has loaded, goes on; Cancel and the
                // window's close box stop here.
                if (dialogResult != DialogResult.Yes)
                {
                    return false;
                }
            }

            // A new name that matches a listed folder is turned into a join when the user agrees,
            // by switching the radio buttons to the existing choice.
            if (NeedCreateNewSyncFolder && cmbExistingSync.Items.Contains(DisplayName))
            {
                DialogResult dr = MessageBox.Show(this, string.Format("Synchronization with name '{0}' alredy exist. Do you want to join this synchronization?", DisplayName), FindForm().Text, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                if (dr == DialogResult.No)
                    return false;

                cmbExistingSync.Text = DisplayName;
                rdbExistingSync.Checked = true;
            }

            // A new pairing passes an empty old path, so CheckLocalPath sees no previous local
            // folder to exclude; any non-empty message it returns rejects the apply.
            string oldLocalFolder = (PairSettings == null) ? "" : PairSettings.LocalFolder;
            string checkMessage = ProductSettings.CheckLocalPath(oldLocalFolder, cmbAccounts.SelectedConnection.Settings.ID, LocalFolder, CloudFolder);
            if (!string.IsNullOrEmpty(checkMessage))
            {
                MessageBox.Show(this, checkMessage, FindForm().Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            if (PairSettings == null)
            {
                // The field is set directly because the property setter would switch the control
                // into edit mode.
                m_pairSettings = new PairSettings();
            }

            PairSettings.Name = DisplayName;
            PairSettings.AccountID = new Guid(cmbAccounts.SelectedConnection.Settings.ID);
            PairSettings.LocalFolder = LocalFolder;
            PairSettings.CloudFolder = CloudFolder;
            PairSettings.Active = chkEnable.Checked;
            return true;
        }

        /// <summary>
        /// Runs on the UI thread. Setting DialogResult on the modal box closes it and makes
        /// ShowDialog in Apply return Yes.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            if (loadSyncWorker.IsBusy) return;

            m_progressForm.DialogResult = DialogResult.Yes;
            ((Timer) sender).Stop();
        }

        void FillAccounts()
        {
            cmbAccounts.AccountType = CloudType.Any;
            cmbAccounts.Init();
            // Called directly so that the first selected account gets its existing-folder list
            // loaded without waiting for a user change.
            cmbAccounts_SelectedIndexChanged(this, EventArgs.Empty);
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            OnChanged();
        }

        private void cmbAccounts_SelectedIndexChanged(object sender, EventArgs e)
        {
            // In edit mode the account is fixed, and the hidden panel must stay disabled.
            if (m_isEditMode) return;

            syncPanel.Enabled = (cmbAccounts.SelectedConnection != null);
            FillExistingSync();
            OnChanged();
        }

        /// <summary>
        /// Shows a disabled "Loading..." placeholder until the worker completes.
        /// </summary>
        private void FillExistingSync()
        {
            cmbExistingSync.Enabled = false;
            cmbExistingSync.Items.Clear();
            cmbExistingSync.Items.Add("Loading...");
            cmbExistingSync.Text = "Loading...";

            // A running worker cannot be restarted, so it is asked to cancel and a fresh one
            // replaces it. Because the old worker sees the cancellation, its completion returns
            // early and cannot overwrite the list for the new account.
            if (loadSyncWorker.IsBusy)
            {
                loadSyncWorker.CancelAsync();
                loadSyncWorker = new System.ComponentModel.BackgroundWorker();
                loadSyncWorker.WorkerSupportsCancellation = true;
                loadSyncWorker.DoWork += loadSyncWorker_DoWork;
                loadSyncWorker.RunWorkerCompleted += loadSyncWorker_RunWorkerCompleted;
            }
            if (cmbAccounts.SelectedConnection == null)
            {
                return;
            }

            // The worker gets a Clone() of the selected connection rather than the combo box's own
            // object.
            SolleToAccountSettings argument = (SolleToAccountSettings) cmbAccounts.SelectedConnection.Clone();
            loadSyncWorker.RunWorkerAsync(argument);
        }

        private void btnBrowseLocal_Click(object sender, EventArgs e)
        {
            folderBrowserDialog.SelectedPath = txtLocalFolder.Text;
            if (folderBrowserDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            // Changing the text raises TextChanged, which reports the change through OnChanged.
            txtLocalFolder.Text = folderBrowserDialog.SelectedPath;
        }

        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            comboBoxPanel.Enabled = rdbExistingSync.Checked;
            txtNewCloudFolder.Enabled = rdbCreateNewSync.Checked;
            OnChanged();
        }

        /// <summary>
        /// Runs off the UI thread. It stores either a string array or the caught exception in
        /// Result, and the completion handler tells the two apart by type.
        /// </summary>
        private void loadSyncWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            ImageHelpers.Initialize();
            BackgroundWorker backgroundWorker = (BackgroundWorker)sender;
            try
            {                
                e.Result = SyncManager.ListBucketFolders((SolleToAccountSettings) e.Argument).ToArray();
            }
            catch (Exception ex)
            {
                Log.Error("Error of listing an existing syncronizations", ex);
                e.Result = ex;
            }
            // Cancellation is checked only after the listing returns, so a cancelled listing still
            // runs to the end.
            if (backgroundWorker.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        private void loadSyncWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled run belongs to a replaced worker, and the newer one will fill the combo
            // box.
            if (e.Cancelled)
            {
                return;
            }
            if (e.Result is Exception)
            {
                cmbExistingSync.Items.Clear();
                // The error box is skipped when the control has no form or is hidden; the combo
                // box is left empty and disabled.
                if (FindForm() == null)
                {
                    return;
                }
                if (!Visible)
                {
                    return;
                }
                MessageBox.Show(this, ((Exception)e.Result).Message, ProductSettings.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                string[] folders = (string[])e.Result;
                cmbExistingSync.Items.Clear();
                // With no folders the combo box stays disabled, so DisplayName gives an empty name
                // when joining is selected.
                if (folders.Length == 0)
                {
                    cmbExistingSync.Items.Add("No existing synchronizations");
                    cmbExistingSync.Text = "No existing synchronizations";
                    cmbExistingSync.Enabled = false;
                }
                else
                {
                    cmbExistingSync.Items.AddRange(folders);
                    cmbExistingSync.SelectedIndex = 0;
                    cmbExistingSync.Enabled = true;
                }
            }
            OnChanged();
        }

        /// <summary>
        /// Disposes the designer container holding the tool tip, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the child controls and wires their events; the enable box and the create-new
        /// radio button start checked.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PairOptions));
            cmbAccounts = new SelectAccountComboBox();
            lblSelectAccount = new Label();
            txtLocalFolder = new TextBox();
            txtNewCloudFolder = new TextBox();
            toolTip = new ToolTip(components);
            pictureCloudFolder = new PictureBox();
            lblLocalFolderCaption = new Label();
            pictureLocalFolder = new PictureBox();
            btnBrowseLocal = new Button();
            chkEnable = new CheckBox();
            folderBrowserDialog = new FolderBrowserDialog();
            rdbExistingSync = new RadioButton();
            rdbCreateNewSync = new RadioButton();
            syncPanel = new Panel();
            comboBoxPanel = new Panel();
            cmbExistingSync = new ComboBox();
            textBoxPanel = new Panel();
            loadSyncWorker = new BackgroundWorker();
            lblSyncronization = new Label();
            txtSynchronization = new TextBox();
            ((ISupportInitialize)pictureBox).BeginInit();
            panel.SuspendLayout();
            topPanel.SuspendLayout();
            ((ISupportInitialize)pictureCloudFolder).BeginInit();
            ((ISupportInitialize)pictureLocalFolder).BeginInit();
            syncPanel.SuspendLayout();
            comboBoxPanel.SuspendLayout();
            textBoxPanel.SuspendLayout();
            SuspendLayout();
            // 
            // pictureBox
            // 
            pictureBox.Image = Resources.SyncFolders32;
            resources.ApplyResources(pictureBox, "pictureBox");
            // 
            // lblDescription
            // 
            resources.ApplyResources(lblDescription, "lblDescription");
            // 
            // panel
            // 
            panel.Controls.Add(txtSynchronization);
            panel.Controls.Add(lblSyncronization);
            panel.Controls.Add(syncPanel);
            panel.Controls.Add(chkEnable);
            panel.Controls.Add(btnBrowseLocal);
            panel.Controls.Add(lblLocalFolderCaption);
            panel.Controls.Add(pictureLocalFolder);
            panel.Controls.Add(pictureCloudFolder);
            panel.Controls.Add(cmbAccounts);
            panel.Controls.Add(lblSelectAccount);
            panel.Controls.Add(txtLocalFolder);
            resources.ApplyResources(panel, "panel");
            // 
            // topPanel
            // 
            resources.ApplyResources(topPanel, "topPanel");
            // 
            // cmbAccounts
            // 
            resources.ApplyResources(cmbAccounts, "cmbAccounts");
            cmbAccounts.DrawMode = DrawMode.OwnerDrawFixed;
            cmbAccounts.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbAccounts.Name = "cmbAccounts";
            cmbAccounts.SelectedIndexChanged += cmbAccounts_SelectedIndexChanged;
            // 
            // lblSelectAccount
            // 
            resources.ApplyResources(lblSelectAccount, "lblSelectAccount");
            lblSelectAccount.Name = "lblSelectAccount";
            // 
            // txtLocalFolder
            // 
            resources.ApplyResources(txtLocalFolder, "txtLocalFolder");
            txtLocalFolder.Name = "txtLocalFolder";
            txtLocalFolder.TextChanged += textBox_TextChanged;
            // 
            // txtNewCloudFolder
            // 
            resources.ApplyResources(txtNewCloudFolder, "txtNewCloudFolder");
            txtNewCloudFolder.Name = "txtNewCloudFolder";
            txtNewCloudFolder.TextChanged += textBox_TextChanged;
            // 
            // pictureCloudFolder
            // 
            pictureCloudFolder.Image = Resources.tordafen_icon32;
            resources.ApplyResources(pictureCloudFolder, "pictureCloudFolder");
            pictureCloudFolder.Name = "pictureCloudFolder";
            pictureCloudFolder.TabStop = false;
            // 
            // lblLocalFolderCaption
            // 
            resources.ApplyResources(lblLocalFolderCaption, "lblLocalFolderCaption");
            lblLocalFolderCaption.Name = "lblLocalFolderCaption";
            // 
            // pictureLocalFolder
            // 
            pictureLocalFolder.Image = Resources.disk_32;
            resources.ApplyResources(pictureLocalFolder, "pictureLocalFolder");
            pictureLocalFolder.Name = "pictureLocalFolder";
            pictureLocalFolder.TabStop = false;
            // 
            // btnBrowseLocal
            // 
            resources.ApplyResources(btnBrowseLocal, "btnBrowseLocal");
            btnBrowseLocal.Name = "btnBrowseLocal";
            btnBrowseLocal.UseVisualStyleBackColor = true;
            btnBrowseLocal.Click += btnBrowseLocal_Click;
            // 
            // chkEnable
            // 
            resources.ApplyResources(chkEnable, "chkEnable");
            chkEnable.Checked = true;
            chkEnable.CheckState = CheckState.Checked;
            chkEnable.Name = "chkEnable";
            chkEnable.UseVisualStyleBackColor = true;
            // 
            // folderBrowserDialog
            // 
            resources.ApplyResources(folderBrowserDialog, "folderBrowserDialog");
            folderBrowserDialog.RootFolder = Environment.SpecialFolder.MyComputer;
            // 
            // rdbExistingSync
            // 
            resources.ApplyResources(rdbExistingSync, "rdbExistingSync");
            rdbExistingSync.Name = "rdbExistingSync";
            rdbExistingSync.UseVisualStyleBackColor = true;
            rdbExistingSync.CheckedChanged += radioButton_CheckedChanged;
            // 
            // rdbCreateNewSync
            // 
            resources.ApplyResources(rdbCreateNewSync, "rdbCreateNewSync");
            rdbCreateNewSync.Checked = true;
            rdbCreateNewSync.Name = "rdbCreateNewSync";
            rdbCreateNewSync.TabStop = true;
            rdbCreateNewSync.UseVisualStyleBackColor = true;
            rdbCreateNewSync.CheckedChanged += radioButton_CheckedChanged;
            // 
            // syncPanel
            // 
            resources.ApplyResources(syncPanel, "syncPanel");
            syncPanel.Controls.Add(comboBoxPanel);
            syncPanel.Controls.Add(rdbExistingSync);
            syncPanel.Controls.Add(textBoxPanel);
            syncPanel.Controls.Add(rdbCreateNewSync);
            syncPanel.Name = "syncPanel";
            // 
            // comboBoxPanel
            // 
            comboBoxPanel.Controls.Add(cmbExistingSync);
            resources.ApplyResources(comboBoxPanel, "comboBoxPanel");
            comboBoxPanel.Name = "comboBoxPanel";
            // 
            // cmbExistingSync
            // 
            resources.ApplyResources(cmbExistingSync, "cmbExistingSync");
            cmbExistingSync.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbExistingSync.FormattingEnabled = true;
            cmbExistingSync.Name = "cmbExistingSync";
            // 
            // textBoxPanel
            // 
            textBoxPanel.Controls.Add(txtNewCloudFolder);
            resources.ApplyResources(textBoxPanel, "textBoxPanel");
            textBoxPanel.Name = "textBoxPanel";
            // 
            // loadSyncWorker
            // 
            loadSyncWorker.WorkerSupportsCancellation = true;
            loadSyncWorker.DoWork += loadSyncWorker_DoWork;
            loadSyncWorker.RunWorkerCompleted += loadSyncWorker_RunWorkerCompleted;
            // 
            // lblSyncronization
            // 
            resources.ApplyResources(lblSyncronization, "lblSyncronization");
            lblSyncronization.Name = "lblSyncronization";
            // 
            // txtSynchronization
            // 
            resources.ApplyResources(txtSynchronization, "txtSynchronization");
            txtSynchronization.Name = "txtSynchronization";
            // 
            // PairOptions
            // 
            Name = "PairOptions";
            ((ISupportInitialize)pictureBox).EndInit();
            panel.ResumeLayout(false);
            panel.PerformLayout();
            topPanel.ResumeLayout(false);
            topPanel.PerformLayout();
            ((ISupportInitialize)pictureCloudFolder).EndInit();
            ((ISupportInitialize)pictureLocalFolder).EndInit();
            syncPanel.ResumeLayout(false);
            syncPanel.PerformLayout();
            comboBoxPanel.ResumeLayout(false);
            textBoxPanel.ResumeLayout(false);
            textBoxPanel.PerformLayout();
            ResumeLayout(false);
        }

        private SelectAccountComboBox cmbAccounts;
        private Label lblSelectAccount;
        private TextBox txtNewCloudFolder;
        private TextBox txtLocalFolder;
        private ToolTip toolTip;
        private PictureBox pictureCloudFolder;
        private Label lblLocalFolderCaption;
        private PictureBox pictureLocalFolder;
        private Button btnBrowseLocal;
        private CheckBox chkEnable;
        private IContainer components;
        private FolderBrowserDialog folderBrowserDialog;
        private RadioButton rdbCreateNewSync;
        private RadioButton rdbExistingSync;
        private Panel syncPanel;
        private Panel textBoxPanel;
        /// <summary>
        /// This field is replaced by FillExistingSync when a listing is cancelled, so each handler
        /// reads it afresh.
        /// </summary>
        private BackgroundWorker loadSyncWorker;
        private ComboBox cmbExistingSync;
        private Panel comboBoxPanel;
        private TextBox txtSynchronization;
        private Label lblSyncronization;
    }
}
