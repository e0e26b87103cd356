/*
 * Lets the user pick one stored account of the current cloud type from another explorer's settings
 * list, or from an exported settings file, and turns it into a Settings object. Setting CloudType
 * runs Init, which chooses a default source from the files that exist. Opening the account
 * drop-down reads and filters the chosen XML file. OK asks for a master password if the file uses
 * one and then fills ImportedSettings. A change of source or file name clears the list and marks
 * it for reloading.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp.Dialogs;
using TorbeRo.Box.TrayApp.Utils;
using TorbeRo.Client.Options;
using TorbeRo.Base;

namespace TorbeRo.Box.TrayApp.Dialogs
{
    using Resources = TorbeRo.Box.TrayApp.Properties.Resources;

    [System.Reflection.Obfuscation]
    public partial class ImportSettings : BaseDialog
    {
        /// <summary>
        /// Read from GeneralOptions each time the account list is loaded; when true, OK asks for
        /// the master password before importing.
        /// </summary>
        private bool m_useMasterPassword;
        /// <summary>
        /// The file's stored HashCode, passed to the password dialog; it stays empty when no master
        /// password is used.
        /// </summary>
        private string m_hashCode;

        /// <summary>
        /// Set this after the two name properties: the setter runs Init, which builds and caches
        /// the settings paths from those names and writes them into the radio button texts.
        /// </summary>
        [Localizable(false)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CloudType CloudType
        {
            get { return m_cloudType; }
            set 
            {
                m_cloudType = value;
                Init();
            }
        }

        /// <summary>
        /// Null or empty values are ignored, so the built-in default name is kept.
        /// </summary>
        [Localizable(false)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string NameOfExplorerFree
        {
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    return;
                }
                m_nameOfExplorerFree = value;
            }
        }

        [Localizable(false)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string NameOfExplorerPro
        {
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    return;
                }
                m_nameOfExplorerPro = value;
            }
        }

        /// <summary>
        /// Stays null until OK completes an import.
        /// </summary>
        [Browsable(false)]
        [Localizable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Settings ImportedSettings { get; protected set; }

        protected CloudType m_cloudType;
        /// <summary>
        /// True while the drop-down must reread the file. It is cleared only after a successful
        /// load, so a failed load is retried on the next drop-down.
        /// </summary>
        protected bool m_refreshAccounts = true;
        /// <summary>
        /// The Name of the cloud type's settings class; only Settings nodes whose xsi:type equals
        /// it are listed.
        /// </summary>
        protected string m_settingsTypeName;

        private string m_nameOfExplorerFree = "TordaFen Explorer for Amazon S3";
        private string m_nameOfExplorerPro = "TordaFen S3 Explorer PRO";

        private string m_explorerFreeSettingsPath;
        private string m_explorerProSettingsPath;

        /// <summary>
        /// Built once from the per-user local application data folder, the free explorer's name and
        /// "settings.list", then cached, so later name changes do not move it.
        /// </summary>
        protected string ExplorerFreeSettingsPath
        {
            get
            {
                if (string.IsNullOrEmpty(m_explorerFreeSettingsPath))
                {
                    m_explorerFreeSettingsPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                                                   m_nameOfExplorerFree);
                    m_explorerFreeSettingsPath = System.IO.Path.Combine(m_explorerFreeSettingsPath, "settings.list");
                }

                return m_explorerFreeSettingsPath;
            }
        }

        protected string ExplorerProSettingsPath
        {
            get
            {
                if (string.IsNullOrEmpty(m_explorerProSettingsPath))
                {
                    m_explorerProSettingsPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                                                  m_nameOfExplorerPro);
                    m_explorerProSettingsPath = System.IO.Path.Combine(m_explorerProSettingsPath, "settings.list");
                }

                return m_explorerProSettingsPath;
            }
        }

        /// <summary>
        /// The checked radio button decides the source: free explorer first, then PRO, otherwise
        /// the typed file path, which may be empty.
        /// </summary>
        protected string SettingsFilePath
        {
            get
            {
                if (rbFromFreeware.Checked)
                {
                    return ExplorerFreeSettingsPath;
                }

                if (rbFromPRO.Checked)
                {
                    return ExplorerProSettingsPath;
                }

                return txtImportFile.Text;
            }
        }

        /// <summary>
        /// Built the same way as the PRO settings path, but ends in "sync.list".
        /// </summary>
        protected string ExplorerProSyncFoldersSettingsPath
        {
            get 
            {
                if (string.IsNullOrEmpty(m_explorerProSyncFoldersSettingsPath))
                {
                    m_explorerProSyncFoldersSettingsPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                                                  m_nameOfExplorerPro);
                    m_explorerProSyncFoldersSettingsPath = System.IO.Path.Combine(m_explorerProSyncFoldersSettingsPath, "sync.list");
                }

                return m_explorerProSyncFoldersSettingsPath; 
            }
        }

        private static string m_explorerProSyncFoldersSettingsPath;

        public ImportSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Needs m_cloudType to be a key of StoragesResources.
        /// </summary>
        private void Init()
        {
            pictureBox.Image = CloudStorageHelper.StoragesResources[m_cloudType].Image32;
            m_settingsTypeName = CloudStorageHelper.StoragesResources[m_cloudType].SettingsType.Name;

            // The resource texts hold a format placeholder that receives the explorer name;
            // formatting a second time has no placeholder left to fill.
            rbFromFreeware.Text = String.Format(rbFromFreeware.Text, m_nameOfExplorerFree);
            rbFromPRO.Text = String.Format(rbFromPRO.Text, m_nameOfExplorerPro);

            // Sources whose file is missing are disabled so they cannot be chosen.
            bool settingsFreeExists = !string.IsNullOrEmpty(ExplorerFreeSettingsPath) && FileHelper.FileExists(ExplorerFreeSettingsPath);
            bool settingsProExists = !string.IsNullOrEmpty(ExplorerProSettingsPath) && FileHelper.FileExists(ExplorerProSettingsPath);

            if (!settingsFreeExists)
            {
                rbFromFreeware.Enabled = false;
            }

            if (!settingsProExists)
            {
                rbFromPRO.Enabled = false;
            }

            // The designer checks the free explorer by default. If its file is missing, PRO is
            // preferred when present, and the file option is used when neither exists. Each change
            // of Checked raises radioButton_CheckedChanged.
            if (!settingsFreeExists)
            {
                if (settingsProExists)
                {
                    rbFromPRO.Checked = true;
                }
            }
            
            if(!settingsFreeExists && !settingsProExists)
            {
                rbFromFile.Checked = true;
            }

            OnChanged();
        }

        /// <summary>
        /// OK is enabled only with a source path and a selected account. Clearing the items also
        /// clears the selection, so every change of source disables OK until an account is picked
        /// again.
        /// </summary>
        private void OnChanged()
        {
            btnOK.Enabled = !string.IsNullOrEmpty(SettingsFilePath) && cbxSelectAccount.SelectedItem != null;
        }

        /// <summary>
        /// Loads the account list lazily, when the drop-down opens. Any error, such as a missing
        /// file, bad XML or a node without the expected attribute, is caught and shown in a message
        /// box, and the list stays empty.
        /// </summary>
        protected virtual void cbxSelectAccount_DropDown(object sender, EventArgs e)
        {
            if (!m_refreshAccounts)
            {
                return;
            }

            try
            {
                cbxSelectAccount.Items.Clear();

                this.Cursor = Cursors.WaitCursor;

                XmlDocument doc = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities named in the
                // file.
                doc.XmlResolver = null;
                using (SettingsFileStream fileStream = new SettingsFileStream(SettingsFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    doc.Load(fileStream);
                
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
                nsmgr.AddNamespace("xsd", "http://www.w3.org/2001/XMLSchema");

                // Exported files keep their data under ExportProfile/Data; the explorer lists keep
                // it under Serializer. For a file, the flag is looked up at
                // "//ExportProfile//Data//GeneralOptions//UseMasterPassword".
                string dataXpath = rbFromFile.Checked ? "//ExportProfile//Data//" : "//Serializer//";
                
                XmlNode isEncryptedNode = doc.SelectSingleNode(dataXpath + "GeneralOptions//UseMasterPassword");
                // Reset before reading, so values from a previously loaded file do not carry over.
                m_useMasterPassword = false;
                m_hashCode = string.Empty;

                if (isEncryptedNode != null)
                {
                    // Convert.ToBoolean accepts only "True" or "False", ignoring case; any other
                    // text throws and ends in the catch.
                    m_useMasterPassword = Convert.ToBoolean(isEncryptedNode.InnerText);
                    
                    if (m_useMasterPassword)
                    {
                        XmlNode hashCodeNode = doc.SelectSingleNode(dataXpath + "GeneralOptions//HashCode");
                        if (hashCodeNode != null)
                        {
                            m_hashCode = hashCodeNode.InnerText;
                        }
                    }
                }

                XmlNodeList xmlNodeList = doc.SelectNodes(dataXpath + "SettingsCollection//Settings", nsmgr);
                                
                foreach (XmlNode node in xmlNodeList)
                {
                    // Skips accounts of other storage types; the attribute is looked up by its
                    // qualified name.
                    if (node.Attributes["xsi:type"].Value != m_settingsTypeName)
                    {
                        continue;
                    }

                    AccountComboBoxItem item = new AccountComboBoxItem(node);
                    
                    cbxSelectAccount.Items.Add(item);
                }

                this.Cursor = Cursors.Default;
                // The list is now up to date; further drop-downs keep it until the source or file
                // changes.
                m_refreshAccounts = false;
            }
            catch (Exception ex)
            {
                this.Cursor = Cursors.Default;
                MessageBox.Show(this, ex.Message, ProductSettings.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected virtual void cbxSelectAccount_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnChanged();
        }

        /// <summary>
        /// Runs for the button being unchecked as well as the one being checked, so a single switch
        /// runs it twice.
        /// </summary>
        protected virtual void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            m_refreshAccounts = true;

            // The path box and Browse are usable only when reading from a file.
            txtImportFile.Enabled = btnBrowse.Enabled = rbFromFile.Checked;

            cbxSelectAccount.Items.Clear();

            // With the file source, accounts cannot be chosen until a path is typed; other sources
            // are always enabled.
            cbxSelectAccount.Enabled = lblSelectAccount.Enabled = !rbFromFile.Checked || !string.IsNullOrEmpty(txtImportFile.Text);

            OnChanged();
        }

        /// <summary>
        /// Starts in the user's documents folder with the current path preselected; a cancelled
        /// dialog leaves the path unchanged.
        /// </summary>
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            openFileDialog.FileName = txtImportFile.Text;
            openFileDialog.Filter = Resources.strConfigFileFilter;

            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                txtImportFile.Text = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// Any edit, including one made through Browse, forces a reload on the next drop-down.
        /// </summary>
        private void txtImportFile_TextChanged(object sender, EventArgs e)
        {
            m_refreshAccounts = true;

            // An account picked from the file named before is not imported from this one.
            cbxSelectAccount.Items.Clear();

            cbxSelectAccount.Enabled = lblSelectAccount.Enabled = !rbFromFile.Checked || !string.IsNullOrEmpty(txtImportFile.Text);
            OnChanged();
        }

        /// <summary>
        /// Fills one side of a sync pair from the node's "Instance" and "Path" children with the
        /// given suffix, e.g. "Instance1" and "Path1". An empty instance fails. "My Computer" marks
        /// a local folder. Any other value must equal the account's S3 key, and the path then
        /// becomes the cloud folder. Returns true only when a side was filled.
        /// </summary>
        private bool CheckSyncFolderInstance(string instanceNumber, XmlNode xmlNode, Settings accountSettings, ref PairSettings pairSettings)
        {
            string awsKey = xmlNode["Instance" + instanceNumber].InnerText;

            if (string.IsNullOrEmpty(awsKey))
            {
                return false;
            }

            // local folder
            if (awsKey.Equals("My Computer"))
            {
                pairSettings.LocalFolder = xmlNode["Path" + instanceNumber].InnerText;
            }
            else
            {
                // only S3Settings are processed
                S3Settings s3Settings = accountSettings as S3Settings;
                
                if (s3Settings == null)
                {
                    return false;
                }

                if (s3Settings.AWSKey != awsKey)
                {
                    return false;
                }

                pairSettings.CloudFolder = xmlNode["Path" + instanceNumber].InnerText;
            }

            return true;
        }

        /// <summary>
        /// The button's own DialogResult is None, so the form closes only when this handler sets
        /// OK.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            string masterPassword = string.Empty;

            if (m_useMasterPassword)
            {
                MasterPassword dlg = new MasterPassword(m_hashCode);

                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    // Cancelling the password prompt keeps the import dialog open.
                    DialogResult = DialogResult.None;
                    return;
                }

                masterPassword = dlg.Password;
            }

            // The selected account's XML node and the password are passed to the cloud type's
            // importer; the password is empty when the file uses no master password.
            ImportedSettings = CloudStorageHelper.StoragesResources[m_cloudType].ImportAccountSettings(((AccountComboBoxItem)cbxSelectAccount.SelectedItem).XmlNode, masterPassword);
            DialogResult = DialogResult.OK;
        }
    }

    /// <summary>
    /// Holds one Settings node from the loaded file together with its Name, ID and AWSKey values.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class AccountComboBoxItem
    {
        private readonly string m_name;
        private readonly string m_accountID;
        private readonly XmlNode m_xmlNode;
        private readonly string m_awsKey;

        public string AccountID { get { return m_accountID; } }
        public XmlNode XmlNode { get { return m_xmlNode; } }
        public string AWSKey { get { return m_awsKey; } }

        /// <summary>
        /// The combo box shows this text, so the list displays account names.
        /// </summary>
        public override string ToString()
        {
            return m_name;
        }

        /// <summary>
        /// The node must have Name, ID and AWSKey children; if one is missing, the indexer returns
        /// null and reading its InnerText throws.
        /// </summary>
        public AccountComboBoxItem(XmlNode settingsXmlNode)
        {
            m_name = settingsXmlNode["Name"].InnerText;
            m_accountID = settingsXmlNode["ID"].InnerText;
            m_awsKey = settingsXmlNode["AWSKey"].InnerText;
            m_xmlNode = settingsXmlNode;
        }
    }

}
