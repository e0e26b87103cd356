/*
 * Shows the sync-folder pairs kept by another program in its local application data folder, and
 * lets the user copy chosen pairs, and optionally their S3 accounts, into ProductSettings. The
 * constructor first reads that program's account list into m_registeredAccounts, along with its
 * master-password flag and hash. It then reads the sync list into listView, so the accounts must
 * be loaded before the sync list. Each row's Tag carries the PairSettings, its XML node and the
 * matching account node. On OK the checked rows become active pairs, missing accounts are imported
 * when chkImportAccounts is set, and settings are saved once at the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using TorbeRo.Base;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp.Utils;

namespace TorbeRo.Box.TrayApp.Dialogs
{
	[Obfuscation(Exclude = false, ApplyToMembers = true, StripAfterObfuscation = true)]
	public class ImportSyncFolders : BaseDialog
	{
		/// <summary>
		/// Folder name under the local application data folder where both settings files of the
		/// other program live.
		/// </summary>
		private const string NAME_OF_EXPLORER_PRO = "TordaFen S3 Explorer PRO";
		/// <summary>
		/// Account entries of xsi:type S3Settings from settings.list; CheckSyncFolderInstance
		/// matches sync endpoints against their AWSKey.
		/// </summary>
		private List<AccountComboBoxItem> m_registeredAccounts = new List<AccountComboBoxItem>();
		protected bool m_refreshAccounts = true;
		/// <summary>
		/// Set by GetRegisteredAccounts: true when settings.list turns on a master password, in
		/// which case btnOK_Click asks for it before importing.
		/// </summary>
		private bool m_useMasterPassword;
		/// <summary>
		/// Handed to MasterPassword; stays empty when the flag is off or the HashCode node is
		/// absent.
		/// </summary>
		private string m_hashCode;

		protected CloudType m_cloudType;
		protected string m_settingsTypeName;
		/// <summary>
		/// Static, so the path is built once and shared by every instance of the dialog.
		/// </summary>
		private static string m_explorerProSettingsPath;
		private static string m_explorerProSyncFoldersSettingsPath;
		private System.ComponentModel.IContainer components;
		protected System.Windows.Forms.Label line;
		protected System.Windows.Forms.PictureBox pictureBox;
		protected System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.CheckBox chkImportAccounts;
		private System.Windows.Forms.ListView listView;
		private System.Windows.Forms.ColumnHeader columnName;
		private System.Windows.Forms.ColumnHeader columnLocalFolder;
		private System.Windows.Forms.ColumnHeader columnCloudFolder;
		[Browsable(false), Localizable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TorbeRo.Client.Options.Settings ImportedSettings { get; protected set; }
		/// <summary>
		/// Builds LocalApplicationData, then the program folder, then settings.list on first use
		/// and caches the result in the static field.
		/// </summary>
		protected string ExplorerProSettingsPath
		{
			get
			{
				if (string.IsNullOrEmpty(m_explorerProSettingsPath))
				{
					m_explorerProSettingsPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), NAME_OF_EXPLORER_PRO);
					m_explorerProSettingsPath = System.IO.Path.Combine(m_explorerProSettingsPath, "settings.list");
				}
				return m_explorerProSettingsPath;
			}
		}
		protected static string ExplorerProSyncFoldersSettingsPath
		{
			get
			{
				if (string.IsNullOrEmpty(m_explorerProSyncFoldersSettingsPath))
				{
					m_explorerProSyncFoldersSettingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), NAME_OF_EXPLORER_PRO);
					m_explorerProSyncFoldersSettingsPath = Path.Combine(m_explorerProSyncFoldersSettingsPath, "sync.list");
				}
				return m_explorerProSyncFoldersSettingsPath;
			}
		}
		/// <summary>
		/// True only when the path is non-empty and FileHelper reports that sync.list exists, so
		/// callers can decide whether to offer this dialog.
		/// </summary>
		public static bool IsSyncFoldersSettingsExists
		{
			get { return !string.IsNullOrEmpty(ExplorerProSyncFoldersSettingsPath) && FileHelper.FileExists(ExplorerProSyncFoldersSettingsPath); }
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public ImportSyncFolders()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// FillListView picks each row's icon from this list by key, so the list must be
			// assigned before filling.
			listView.SmallImageList = TrayApp.Utils.CloudStorageHelper.ImageList16;
			// Must run before FillListView, which resolves each sync endpoint through
			// m_registeredAccounts.
			m_registeredAccounts = GetRegisteredAccounts();
			FillListView();
		}

		/// <summary>
		/// Loads settings.list and returns its S3Settings nodes wrapped as AccountComboBoxItem,
		/// setting the master-password fields on the way. Any failure, such as a missing file, bad
		/// XML or a Settings node without xsi:type, shows a message and returns the items gathered
		/// so far, possibly none.
		/// </summary>
		private List<AccountComboBoxItem> GetRegisteredAccounts()
		{
			var registeredAccounts = new List<AccountComboBoxItem>();

			try
			{
				var doc = new XmlDocument();
				// Stops XmlDocument from resolving external resources, such as DTDs, that the file
				// may reference.
				doc.XmlResolver = null;
				using (var stream = new SettingsFileStream(ExplorerProSettingsPath, FileMode.Open, FileAccess.Read))
				{
					doc.Load(stream);
				}
				var nsmgr = new XmlNamespaceManager(doc.NameTable);
				nsmgr.AddNamespace("xsd", "http://www.w3.org/2001/XMLSchema");
				const string xPath = "//Serializer//";
				var node = doc.SelectSingleNode(xPath + "GeneralOptions//UseMasterPassword");
				// Reset before the lookup, so a file without UseMasterPassword means no password;
				// Convert.ToBoolean throws on text other than true or false, which lands in the
				// catch.
				m_useMasterPassword = false;
				m_hashCode = string.Empty;
				if (node != null)
				{
					m_useMasterPassword = Convert.ToBoolean(node.InnerText);
					if (m_useMasterPassword)
					{
						node = doc.SelectSingleNode(xPath + "GeneralOptions//HashCode");
						if (node != null)
						{
							m_hashCode = node.InnerText;
						}
					}
				}

				var nodes = doc.SelectNodes(xPath + "SettingsCollection//Settings", nsmgr);
				foreach (XmlNode xmlNode in nodes)
				{
					// Keeps only S3 accounts: a node with xsi:type "S3Settings" is added and any
					// other type is skipped.
					if (xmlNode.Attributes["xsi:type"].Value != "S3Settings")
						continue;
					registeredAccounts.Add(new AccountComboBoxItem(xmlNode));
				}
			}
			catch (Exception ex)
			{
				Cursor = Cursors.Default;
				MessageBox.Show(this, ex.Message, TorbeRo.Box.Engine.ProductSettings.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			return registeredAccounts;
		}
		/// <summary>
		/// Reads Instance1/Path1 or Instance2/Path2 of one SyncSettings node. "My Computer" fills
		/// LocalFolder; any other value is taken as an account key and, when it matches a
		/// registered account of the S3 settings type, fills CloudFolder and returns that account's
		/// node. Returns false for an empty instance or an unknown or non-S3 account, which drops
		/// the whole pair.
		/// </summary>
		private bool CheckSyncFolderInstance(string instanceNumber, XmlNode xmlNode, ref PairSettings pairSettings, out XmlNode accountXmlNode)
		{
			accountXmlNode = null;
			var instance = xmlNode["Instance" + instanceNumber].InnerText;
			if (string.IsNullOrEmpty(instance))
				return false;
			if (instance.Equals("My Computer"))
			{
				pairSettings.LocalFolder = xmlNode["Path" + instanceNumber].InnerText;
			}
			else
			{
				var accountItem = m_registeredAccounts.Find(a => a.AWSKey.Equals(instance));
				if (accountItem == null)
					return false;
				if (accountItem.XmlNode.Attributes["xsi:type"].Value != CloudStorageHelper.StoragesResources[CloudType.AmazonS3].SettingsType.Name)
					return false;
				pairSettings.CloudFolder = xmlNode["Path" + instanceNumber].InnerText;
				accountXmlNode = accountItem.XmlNode;
			}
			return true;
		}
		/// <summary>
		/// Builds one unchecked row per pair that ends up with both a local and a cloud folder, and
		/// clears m_refreshAccounts on success. On any error it shows a message instead, leaving
		/// the rows added before the failure.
		/// </summary>
		private void FillListView()
		{
			try
			{
				listView.Items.Clear();
				Cursor = Cursors.WaitCursor;
				var doc = new XmlDocument();
				doc.XmlResolver = null;
				using (var stream = new SettingsFileStream(ExplorerProSyncFoldersSettingsPath, FileMode.Open, FileAccess.Read))
				{
					doc.Load(stream);
				}
				var nsmgr = new XmlNamespaceManager(doc.NameTable);
				nsmgr.AddNamespace("xsd", "http://www.w3.org/2001/XMLSchema");
				const string xPath = "//SyncFolders//";
				var nodes = doc.SelectNodes(xPath + "SettingsCollection//SyncSettings", nsmgr);
				foreach (XmlNode xmlNode in nodes)
				{
					var pairSettings = new PairSettings();
					XmlNode accountXmlNode1, accountXmlNode2;
					// The || stops at the first failing side, so the second side is read only when
					// the first is valid. For example, Instance1 "My Computer" with Instance2 a
					// known key gives LocalFolder from Path1 and CloudFolder from Path2.
					if (!CheckSyncFolderInstance("1", xmlNode, ref pairSettings,out accountXmlNode1) || !CheckSyncFolderInstance("2", xmlNode, ref pairSettings,out accountXmlNode2))
						continue;
					if (string.IsNullOrEmpty(pairSettings.LocalFolder) || string.IsNullOrEmpty(pairSettings.CloudFolder))
						continue;
					pairSettings.Name = xmlNode["Name"].InnerText;
					ListViewItem item = new ListViewItem(pairSettings.Name);
					item.SubItems.Add(pairSettings.LocalFolder);
					item.SubItems.Add(pairSettings.CloudFolder);
					item.Checked = false;
					item.ImageIndex = TrayApp.Utils.CloudStorageHelper.ImageList16.Images.IndexOfKey(CloudType.AmazonS3.ToString());
					// Only the cloud side returns an account node, so ?? picks it from whichever
					// side it came; btnOK_Click reads entries 0 and 2 of this array.
					item.Tag = new object[] { pairSettings, xmlNode, accountXmlNode1 ?? accountXmlNode2 };
					listView.Items.Add(item);
				}
				Cursor = Cursors.Default;
				m_refreshAccounts = false;
			}
			catch (Exception ex)
			{
				this.Cursor = Cursors.Default;
				MessageBox.Show(this, ex.Message, TorbeRo.Box.Engine.ProductSettings.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			// Runs after success and after failure alike, so the OK button state is set either
			// way.
			OnChanged();
		}

		private void OnChanged()
		{
			btnOK.Enabled = !string.IsNullOrEmpty(ExplorerProSyncFoldersSettingsPath);
		}

		/// <summary>
		/// Asks for the master password first when one is set; cancelling leaves DialogResult at
		/// None, so this dialog stays open and nothing is imported.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			string password = string.Empty;
			if (m_useMasterPassword)
			{
				var masterPassword = new MasterPassword(m_hashCode);
				if (masterPassword.ShowDialog(this) != DialogResult.OK)
				{
					DialogResult = DialogResult.None;
					return;
				}
				// The typed text, not the decrypted hash, is what ImportAccountSettings receives.
				password = masterPassword.Password;
			}
			foreach (ListViewItem item in listView.CheckedItems)
			{
				var pairSettings = (PairSettings)((object[])item.Tag)[0];
				var accountXmlNode = (XmlNode)((object[])item.Tag)[2];
				// An account already registered here with the same AWSKey is reused; the lambda
				// reads the row's AWSKey node for each candidate.
				var accountSettings = ProductSettings.RegisteredAccounts.CBSettingsCollection.Find(a => a.Settings is TorbeRo.Client.Options.S3Settings && ((TorbeRo.Client.Options.S3Settings)a.Settings).AWSKey == accountXmlNode["AWSKey"].InnerText);
				if (accountSettings == null)
				{
					// With no matching account and importing turned off, the pair is skipped
					// entirely.
					if (!chkImportAccounts.Checked)
						continue;
					// ImportedSettings ends up holding the last account imported in this loop.
					ImportedSettings = CloudStorageHelper.StoragesResources[CloudType.AmazonS3].ImportAccountSettings(accountXmlNode, password);
					// The other program's cloud path starts with the bucket.
					accountSettings = new SolleToAccountSettings { Settings = ImportedSettings, BucketName = pairSettings.CloudFolder.Split('/')[0] };
					// Added at once, so a later checked row with the same key finds it in the
					// lookup above and the account is added only once. For example, the cloud path
					// "photos/trip" gives BucketName "photos".
					ProductSettings.RegisteredAccounts.CBSettingsCollection.Add(accountSettings);
				}
				pairSettings.AccountID = new Guid(accountSettings.Settings.ID);
				// Replaces the cloud path with the Base64 of the pair name; this must come after
				// BucketName was taken from CloudFolder above.
				pairSettings.CloudFolder = StringCodec.EncodeBase64(pairSettings.Name);
				pairSettings.Active = true;
				ProductSettings.Instance.PairSettings.Add(pairSettings);
			}
			// Saved once after the loop, even when no row was checked, before listeners are told
			// that the pair collection changed.
			ProductSettings.Save();
			ProductSettings.Instance.OnPairSettingsCollectionChanged();
			// Set here rather than on the button, so the early return above keeps the dialog open.
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{ 
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportSyncFolders));
			this.line = new System.Windows.Forms.Label();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.lblDescription = new System.Windows.Forms.Label();
			this.chkImportAccounts = new System.Windows.Forms.CheckBox();
			this.listView = new System.Windows.Forms.ListView();
			this.columnName = new System.Windows.Forms.ColumnHeader();
			this.columnLocalFolder = new System.Windows.Forms.ColumnHeader();
			this.columnCloudFolder = new System.Windows.Forms.ColumnHeader();
			this.ButtonsPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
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
			// line
			// 
			resources.ApplyResources(this.line, "line");
			this.line.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.line.Name = "line";
			// 
			// pictureBox
			// 
			this.pictureBox.Image = global::TorbeRo.Box.TrayApp.Properties.Resources.SyncFolders32;
			resources.ApplyResources(this.pictureBox, "pictureBox");
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.TabStop = false;
			// 
			// lblDescription
			// 
			resources.ApplyResources(this.lblDescription, "lblDescription");
			this.lblDescription.Name = "lblDescription";
			// 
			// chkImportAccounts
			// 
			resources.ApplyResources(this.chkImportAccounts, "chkImportAccounts");
			this.chkImportAccounts.Checked = true;
			this.chkImportAccounts.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkImportAccounts.Name = "chkImportAccounts";
			this.chkImportAccounts.UseVisualStyleBackColor = true;
			// 
			// listView
			// 
			resources.ApplyResources(this.listView, "listView");
			this.listView.CheckBoxes = true;
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnName,
            this.columnLocalFolder,
            this.columnCloudFolder});
			this.listView.Name = "listView";
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.View = System.Windows.Forms.View.Details;
			// 
			// columnName
			// 
			resources.ApplyResources(this.columnName, "columnName");
			// 
			// columnLocalFolder
			// 
			resources.ApplyResources(this.columnLocalFolder, "columnLocalFolder");
			// 
			// columnCloudFolder
			// 
			resources.ApplyResources(this.columnCloudFolder, "columnCloudFolder");
			// 
			// ImportSyncFolders
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.listView);
			this.Controls.Add(this.chkImportAccounts);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.line);
			this.Controls.Add(this.pictureBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.MaximizeBox = true;
			this.Name = "ImportSyncFolders";
			this.Controls.SetChildIndex(this.pictureBox, 0);
			this.Controls.SetChildIndex(this.line, 0);
			this.Controls.SetChildIndex(this.lblDescription, 0);
			this.Controls.SetChildIndex(this.ButtonsPanel, 0);
			this.Controls.SetChildIndex(this.chkImportAccounts, 0);
			this.Controls.SetChildIndex(this.listView, 0);
			this.ButtonsPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
		}
		#endregion
	}
}
