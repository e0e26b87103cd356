/*
 * A WinForms options page holding the settings of one cloud storage account: a bucket picker, SSL
 * and proxy links, an import link and a connection test. Choosing a cloud type loads that
 * storage's resources into the labels and bucket control, then resets the account settings to a
 * fresh object. The settings object is edited on copies: GetSettings clones it and writes the
 * chosen bucket into the clone, while Apply writes the bucket into the held object. Derived pages
 * override CreateNewSettings, Init, ApplySettings and IsAccountSpecified to add their own fields.
 * The connection test runs on a BackgroundWorker while a modal progress form blocks the page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TorbeRo.Base;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp.Dialogs ;
using TorbeRo.Box.TrayApp.Utils;
using TorbeRo.Box.TrayApp.Properties;
using TorbeRo.Client;
using TorbeRo.Client.Certificates;
using TorbeRo.Client.Options;
using System.ComponentModel;
namespace TorbeRo.Box.TrayApp.Controls.Options.Accounts
{
    using Resources = TorbeRo.Box.TrayApp.Properties.Resources;

    [System.Reflection.Obfuscation]
    public class BaseAccountOptions : BaseOptions
    {
        protected CloudType m_cloudType = CloudType.AmazonS3;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Localizable(false), Browsable(false)]
        public CloudType AccountCloudType
        {
            get
            {
                return m_cloudType;
            }
            // The order matters: the cloud type is stored first, then the resources are read for
            // it, and last AccountSettings is replaced by CreateNewSettings. Any settings assigned
            // before this setter runs are therefore lost, so set the cloud type before assigning
            // AccountSettings.
            set
            {
                m_cloudType = value;
                m_storageResources = CloudStorageHelper.StoragesResources[m_cloudType];
                pictureBox.Image = m_storageResources.Image32;
                lblDescription.Text = String.Format(Resources.strSpecifyAccountSettings, m_storageResources.DisplayName);
                selectBucket.BucketNameLabel = m_storageResources.BucketNameLabel;
                selectBucket.SpecifyBucketString = m_storageResources.SpecifyBucketString;
                selectBucket.CreateBucketString = m_storageResources.CreateBucketString;

                AccountSettings = CreateNewSettings();
            }
        }


        SolleToAccountSettings m_accountSettings;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Localizable(false)]
        public SolleToAccountSettings AccountSettings
        {
            get
            {
                return m_accountSettings;
            }
            // A null value is swapped for a new settings object, so the getter returns null only
            // before the first assignment. Every assignment reloads the controls through Init.
            set
            {
                m_accountSettings = value ?? CreateNewSettings();
                Init(m_accountSettings);
            }
        }

        protected StorageResources m_storageResources;
        protected string m_nameOfExplorerFreeForImport;
        protected string m_nameOfExplorerProForImport;

        private BackgroundWorker m_worker;
        private ErrorForm m_progressForm;
        private IContainer components;
        protected Button btnTest;
        protected LinkLabel lnkImport;
        protected TextBox txtName;
        protected Label lblName;
        protected LinkLabel lnkProxySettings;
        protected LinkLabel lnkTestCertificate;
        protected CheckBox chkUseSSL;
        protected SelectBucket selectBucket;

        public BaseAccountOptions()
        {
            InitializeComponent();
            m_nameOfExplorerFreeForImport = "TordaFen Explorer for Amazon S3";
            m_nameOfExplorerProForImport = "TordaFen S3 Explorer PRO";
        }

        /// <summary>
        /// The usual path writes the current bucket name into the held settings object itself and
        /// marks it changed. No copy is made on this path.
        /// </summary>
        public override bool Apply()
        {
            if (AccountSettings == null)
            {
                AccountSettings = GetSettings();
            }
            else
            {
                ApplySettings(AccountSettings);
            }

            return true;
        }

        public override bool IsValid
        {
            // The bucket check runs before the base checks, so a missing bucket name is reported
            // even if other fields are also invalid. It also records the error message and the
            // control to focus, which SetFocusToInvalidControl reads.
            get
            {
                m_isValid = false;
                if (!selectBucket.IsValid)
                {
                    m_errorMessage = Resources.strBucketNameIsNotSpecified;
                    m_invalidControl = selectBucket;
                    return m_isValid;
                }

                m_isValid = base.IsValid;
                return m_isValid;
            }
        }

        public override void SetFocusToInvalidControl()
        {
            // A bucket error is shown here in a message box owned by the form, and the bucket name
            // field gets focus. Any other invalid control goes to the base handling.
            if (m_invalidControl is SelectBucket)
            {
                if (String.IsNullOrEmpty(m_errorMessage))
                {
                    Log.Error("m_errorMessage is empty");
                    return;
                }

                MessageBox.Show(FindForm(), m_errorMessage, FindForm().Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                selectBucket.SetBucketNameFocus();
                return;
            }

            base.SetFocusToInvalidControl();
        }

        protected override void OnChanged()
        {
            // The bucket control is rebuilt from a fresh clone that carries the current edits. The
            // test button and certificate link follow IsAccountSpecified.
            selectBucket.Init(GetSettings());
            lnkTestCertificate.Enabled = IsAccountSpecified;
            btnTest.Enabled = IsAccountSpecified;

            base.OnChanged();
        }

        public SolleToAccountSettings GetSettings()
        {
            // Working on a clone leaves the stored settings untouched until Apply. For example, a
            // bucket typed into the control shows up in the returned object but not in
            // AccountSettings.
            var newSettings = (AccountSettings == null) ? CreateNewSettings() : (SolleToAccountSettings)AccountSettings.Clone();
            ApplySettings(newSettings);

            return newSettings;
        }

        private readonly SyncToken m_sync = new DefaultSyncToken();
        
        private void btnTest_Click(object sender, EventArgs e)
        {
            // The error form is reused as a progress dialog: spinner on, abort and details hidden,
            // and its OK button relabelled Cancel.
            m_progressForm = new ErrorForm();
            m_progressForm.SetIcon(Resources.BrileDor32);
            m_progressForm.SetMessageText(Resources.strAttemptingToConnect);
            m_progressForm.SetProgressVisible(true);
            m_progressForm.DetailsButtonVisible = false;
            m_progressForm.SetAbortButtonVisible(false);
            m_progressForm.SetOkButtonText(Resources.strCancel);
            m_progressForm.CenterAbortButton();
            // The certificate error handler is registered only for the length of the test and
            // removed after the dialog closes.
            CertificateWatcher.GetInstance().AddCertificateErrorHandler(new EventHandler<CertificateErrorEventArgs>(Instance_CertificateError));

            m_worker = new BackgroundWorker();
            m_worker.DoWork += m_worker_checkConnection;
            m_worker.WorkerSupportsCancellation = true;
            m_worker.RunWorkerCompleted += m_worker_RunWorkerCompleted;
            // The worker gets a snapshot of the settings and the shared sync token as an object
            // array, which m_worker_checkConnection unpacks by position. ShowDialog blocks here
            // until the user closes the dialog.
            m_worker.RunWorkerAsync(new object[] { GetSettings().Settings, m_sync });
            m_progressForm.ShowDialog(this);
            // Cancel, or Close once the result is shown: a test still running is dropped.
            m_worker.CancelAsync();
            CertificateWatcher.GetInstance().RemoveCertificateErrorHandler(new EventHandler<CertificateErrorEventArgs>(Instance_CertificateError));
            m_progressForm.Dispose();
        }

        void Instance_CertificateError(object sender, CertificateErrorEventArgs e)
        {
            // Certificate errors may be raised on the worker thread, so the dialog is marshalled
            // to the UI thread before it is shown over the progress form.
            if(InvokeRequired)
            {
                Invoke(new MethodInvoker(() => SSLCertificateActionDialog.ShowCertificateDialog(m_progressForm.Text, m_progressForm, e)));
            }
            else
            {
                SSLCertificateActionDialog.ShowCertificateDialog(m_progressForm.Text, m_progressForm, e);
            }
        }
        


        protected virtual void m_worker_checkConnection(object sender, DoWorkEventArgs e)
        {
            var worker = (BackgroundWorker)sender;
            try
            {
                // On success e.Result stays null. On any failure, including missing settings, the
                // exception becomes the result, so the completion handler gets either null or an
                // exception for ShowResult.
                object[] args = (object[])e.Argument;
                Settings settings = args[0] as Settings;
                SyncToken sync = args[1] as SyncToken;
                if (settings == null)
                {
                    throw new Exception("Settings not defined.");
                }

                StorageClient cloudInstance = StoreFactory.CreateStore(settings);
                cloudInstance.TestConnection(sync);
            }
            catch (Exception ex)
            {
                e.Result = ex;
                
            }

            if (worker.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        void m_worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Once CancelAsync has been called the outcome is dropped, because the progress form
            // may already be closed and disposed.
            if (e.Cancelled || ((BackgroundWorker)sender).CancellationPending)
            {
                return;
            }

            m_progressForm.ShowResult(e.Result);
        }

        private void lnkImport_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var importDlg = new ImportSettings();
            importDlg.NameOfExplorerFree = m_nameOfExplorerFreeForImport;
            importDlg.NameOfExplorerPro = m_nameOfExplorerProForImport;
            importDlg.CloudType = m_cloudType;

            if (importDlg.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }


            // Only the inner Settings of the current account object are replaced, with a clone of
            // the import. The controls are then reloaded.
            AccountSettings.Settings = (Settings)importDlg.ImportedSettings.Clone();
            Init(m_accountSettings);
        }

        protected virtual void textBox_TextChanged(object sender, EventArgs e)
        {
            OnChanged();
        }

        private void lnkProxySettings_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var form = new ProxySettingsDialog();
            form.ShowDialog(this);
        }

        private void lnkTestCertificate_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The certificate link runs the same connection test, so certificate prompts appear
            // through Instance_CertificateError.
            btnTest_Click(sender, e);
        }

        private void chkUseSSL_CheckedChanged(object sender, EventArgs e)
        {
            lnkTestCertificate.Visible = chkUseSSL.Checked;
        }

        protected virtual void Init(SolleToAccountSettings settings)
        {
            // m_skipOnChanged is raised around the control updates and cleared at the end. The
            // bucket control gets its own clone, so its edits don't touch the held settings.
            m_skipOnChanged = true;
            selectBucket.Init((SolleToAccountSettings)settings.Clone());
            
            lnkTestCertificate.Enabled = IsAccountSpecified;
            btnTest.Enabled = IsAccountSpecified;


            m_skipOnChanged = false;
        }

        protected virtual void ApplySettings(SolleToAccountSettings settings)
        {
            settings.BucketName = selectBucket.BucketName;
            settings.StatusChanged = true;
        }

        /// <summary>
        /// The base page never counts an account as specified, which keeps the test button and
        /// certificate link disabled unless a derived page overrides this.
        /// </summary>
        protected virtual bool IsAccountSpecified
        {
            get
            {
                return false;
            }
        }

        protected virtual SolleToAccountSettings CreateNewSettings()
        {
            return new SolleToAccountSettings();
        }

        private void selectBucket_Changed(object sender, EventArgs e)
        {
            // This calls the base directly instead of OnChanged, so a change coming from the
            // bucket control does not re-initialize that same control.
            base.OnChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The bucket control is added with bucket creation turned off, and each input's change
        /// event feeds the change and validation handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BaseAccountOptions));
            this.btnTest = new Button();
            this.lnkImport = new LinkLabel();
            this.txtName = new TextBox();
            this.lblName = new Label();
            this.lnkProxySettings = new LinkLabel();
            this.lnkTestCertificate = new LinkLabel();
            this.chkUseSSL = new CheckBox();
            this.selectBucket = new SelectBucket();
            ((ISupportInitialize)(this.pictureBox)).BeginInit();
            this.panel.SuspendLayout();
            this.topPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel
            // 
            this.panel.Controls.Add(this.selectBucket);
            this.panel.Controls.Add(this.chkUseSSL);
            this.panel.Controls.Add(this.lnkTestCertificate);
            this.panel.Controls.Add(this.lnkProxySettings);
            this.panel.Controls.Add(this.txtName);
            this.panel.Controls.Add(this.btnTest);
            this.panel.Controls.Add(this.lblName);
            this.panel.Controls.Add(this.lnkImport);
            // 
            // btnTest
            // 
            resources.ApplyResources(this.btnTest, "btnTest");
            this.btnTest.Name = "btnTest";
            this.btnTest.UseVisualStyleBackColor = true;
            this.btnTest.Click += new EventHandler(this.btnTest_Click);
            // 
            // lnkImport
            // 
            resources.ApplyResources(this.lnkImport, "lnkImport");
            this.lnkImport.AutoEllipsis = true;
            this.lnkImport.Name = "lnkImport";
            this.lnkImport.TabStop = true;
            this.lnkImport.UseCompatibleTextRendering = true;
            this.lnkImport.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkImport_LinkClicked);
            // 
            // txtName
            // 
            resources.ApplyResources(this.txtName, "txtName");
            this.txtName.Name = "txtName";
            this.txtName.TextChanged += new EventHandler(this.textBox_TextChanged);
            // 
            // lblName
            // 
            resources.ApplyResources(this.lblName, "lblName");
            this.lblName.Name = "lblName";
            // 
            // lnkProxySettings
            // 
            resources.ApplyResources(this.lnkProxySettings, "lnkProxySettings");
            this.lnkProxySettings.Name = "lnkProxySettings";
            this.lnkProxySettings.TabStop = true;
            this.lnkProxySettings.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkProxySettings_LinkClicked);
            // 
            // lnkTestCertificate
            // 
            resources.ApplyResources(this.lnkTestCertificate, "lnkTestCertificate");
            this.lnkTestCertificate.Name = "lnkTestCertificate";
            this.lnkTestCertificate.TabStop = true;
            this.lnkTestCertificate.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkTestCertificate_LinkClicked);
            // 
            // chkUseSSL
            // 
            resources.ApplyResources(this.chkUseSSL, "chkUseSSL");
            this.chkUseSSL.Name = "chkUseSSL";
            this.chkUseSSL.UseVisualStyleBackColor = true;
            this.chkUseSSL.CheckedChanged += new EventHandler(this.chkUseSSL_CheckedChanged);
            // 
            // selectBucket
            // 
            this.selectBucket.AllowCreateBucket = false;
            resources.ApplyResources(this.selectBucket, "selectBucket");
            this.selectBucket.Name = "selectBucket";
            this.selectBucket.Changed += new EventHandler(this.selectBucket_Changed);
            // 
            // BaseAccountOptions
            // 
            this.Name = "BaseAccountOptions";
            ((ISupportInitialize)(this.pictureBox)).EndInit();
            this.panel.ResumeLayout(false);
            this.panel.PerformLayout();
            this.topPanel.ResumeLayout(false);
            this.topPanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
