/*
 * Central product settings: fixed product constants, lazily built settings paths, and a lazily
 * loaded singleton that is deserialized from XML. Machine-wide data such as the license file goes
 * under common application data. Per-user data such as accounts, product settings, the database
 * and certificate exceptions goes under local application data. Instance loads the file on first
 * use, resets it when the stored version is too old and moves a broken file aside. Save writes
 * accounts and product settings back. CheckLocalPath checks a proposed local folder against the
 * existing sync pairs before a pair is saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Reflection;
using System.Xml;
using TorbeRo.Box.Engine.Properties;

namespace TorbeRo.Box.Engine
{
	[XmlType("CloudBerryBoxSync")]
	[Obfuscation]
    public class ProductSettings
    {
		#region Properties

		/// <summary>
		/// These static caches stay null until their getters first build a value; after that, each
		/// getter returns the same string or object.
		/// </summary>
		static Accounts m_registeredAccounts = null;
		static string m_accountsSettingsFullPath = null;
		static string m_productSettingsFullPath = null;
		static string m_databaseFullPath = null;
		static string m_licenseSettingsFullPath = null;

		/// <summary>
		/// Logging options reach the XML only through the LoggingOptions property.
		/// </summary>
		[NonSerialized]
		LoggingOptions m_loggingOptions;

		private List<PairSettings> m_pairSettings = new List<PairSettings>();
		private BaseSettings m_baseSettings = new BaseSettings();
		private CommonOptions m_commonOptions = new CommonOptions();

		public CommonOptions CommonOptions
		{
			get
			{
				return m_commonOptions;
			}

			set
			{
				m_commonOptions = value;
			}
		}

		public BaseSettings BaseSettings
		{
			get
			{
				return m_baseSettings;
			}

			set
			{
				m_baseSettings = value;
			}
		}

		/// <summary>
		/// Serialized as a PairsCollection element that holds one PairSettings element per pair.
		/// </summary>
		[XmlArray("PairsCollection"), XmlArrayItem("PairSettings")]
		public List<PairSettings> PairSettings
		{
			get
			{
				return m_pairSettings;
			}

			set
			{
				m_pairSettings = value;
			}
		}

		static string m_allUserSettingsFolder = null;

		static string m_localUserSettingsFolder = null;

		[XmlIgnore]
		public static string ProductID
		{
			get
			{
				return "00000000-0000-0000-0000-000000000000";
			}
		}

		[XmlIgnore]
		public static string ProductName
		{
			get
			{
				return "CloudBerry Box";
			}
		}

		[XmlIgnore]
		public static string DefaultSyncFolderName
		{
			get
			{
				return "CloudBerryBox";
			}
		}

		/// <summary>
		/// Reading this property has a side effect: it creates the folder under the user profile if
		/// it does not exist.
		/// </summary>
		public static string DefaultSyncFolderFullPath
		{
			get
			{
				string result = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), DefaultSyncFolderName);

				DirectoryInfo di = new DirectoryInfo(result);
				if (!di.Exists)
				{
					di.Create();
				}

				return result;
			}
		}

		[XmlIgnore]
		public static string WebSite
		{
			get
			{
				return "http://www.torbero.com/";
			}
		}

		[XmlIgnore]
		public static string BuyPage
		{
			get
			{
				return "http://www.torbero.com/cloudberry-box.aspx"; 
			}
		}

		[XmlIgnore]
		public static string SupportEmail
		{
			get
			{
				return "support@torbero.com";
			}
		}

		/// <summary>
		/// The running assembly's file version. Save copies it into VersionString so the next load
		/// can compare against it.
		/// </summary>
		[XmlIgnore]
		public static string Version
		{
			get
			{
				return System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;
			}
		}

		/// <summary>
		/// Serialized under the Version element; Instance reads it back to decide whether stored
		/// settings must be discarded.
		/// </summary>
		[XmlElement("Version")]
		public string VersionString { get; set; }


		[XmlIgnore]
		public static string AccountsSettingsFileName
		{
			get
			{
				return "Accounts.xml";
			}
		}

		[XmlIgnore]
		public static string ProductSettingsFileName
		{
			get
			{
				return "ProductSettings.xml";
			}
		}

		[XmlIgnore]
		public static string LicenseSettingsFileName
		{
			get
			{
				return "license.xml";
			}
		}

		/// <summary>
		/// Built once from common application data plus two subfolder names and then reused; only
		/// the license file path is based on it.
		/// </summary>
		[XmlIgnore]
		public static string AllUserSettingsFolder
		{
			get
			{
				if (String.IsNullOrEmpty(m_allUserSettingsFolder))
				{
					m_allUserSettingsFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
					m_allUserSettingsFolder = Path.Combine(m_allUserSettingsFolder, "TorbeRo");
					m_allUserSettingsFolder = Path.Combine(m_allUserSettingsFolder, "CloudBerry Box");
				}

				return m_allUserSettingsFolder;
			}
		}

		[XmlIgnore]
		public static string LocalUserSettingsFolder
		{
			get
			{
				// Same lazy build as the machine-wide folder, but under local application data;
				// the accounts, product settings, database and certificate-exception paths all use
				// it.
				if (String.IsNullOrEmpty(m_localUserSettingsFolder))
				{
					m_localUserSettingsFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
					m_localUserSettingsFolder = Path.Combine(m_localUserSettingsFolder, "TorbeRo");
					m_localUserSettingsFolder = Path.Combine(m_localUserSettingsFolder, "CloudBerry Box");
				}

				return m_localUserSettingsFolder;
			}
		}

		[XmlIgnore]
		public static string AccountsSettingsFullPath
		{
			get
			{
				if (String.IsNullOrEmpty(m_accountsSettingsFullPath))
				{
					m_accountsSettingsFullPath = Path.Combine(LocalUserSettingsFolder, AccountsSettingsFileName);
				}
				return m_accountsSettingsFullPath;
			}
		}

		[XmlIgnore]
		public static string ProductSettingsFullPath
		{
			get
			{
				if (String.IsNullOrEmpty(m_productSettingsFullPath))
				{
					m_productSettingsFullPath = Path.Combine(LocalUserSettingsFolder, ProductSettingsFileName);
				}

				return m_productSettingsFullPath;
			}
		}

		[XmlIgnore]
		public static string LicenseSettingsFullPath
		{
			get
			{
				if (String.IsNullOrEmpty(m_licenseSettingsFullPath))
				{
					m_licenseSettingsFullPath = Path.Combine(AllUserSettingsFolder, LicenseSettingsFileName);
				}

				return m_licenseSettingsFullPath;
			}
		}

		public static string DatabaseFileName
		{
			get
			{
				return "CloudBerryBox.db";
			}
		}

		public static string DatabaseFullPath
		{
			get
			{
				if (String.IsNullOrEmpty(m_databaseFullPath))
				{
					m_databaseFullPath = Path.Combine(LocalUserSettingsFolder, DatabaseFileName);
				}

				return m_databaseFullPath;
			}
		}

		[XmlIgnore]
		public static string CertificateExceptionsFileName
		{
			get
			{
				return "CertificateExceptions.xml";
			}
		}

		[XmlIgnore]
		public static string CertificateExceptionsFullPath
		{
			get
			{
				if (String.IsNullOrEmpty(m_certificateExceptionsFullPath))
				{
					m_certificateExceptionsFullPath = Path.Combine(LocalUserSettingsFolder, CertificateExceptionsFileName);
				}

				return m_certificateExceptionsFullPath;
			}
		}

		static readonly object s_accountsLock = new object();
		static string m_certificateExceptionsFullPath = null;

		/// <summary>
		/// The lock makes the lazy load of the accounts file happen once even when several threads
		/// read this property at the same time.
		/// </summary>
		[XmlIgnore]
		public static Accounts RegisteredAccounts
		{
			get
			{
				lock (s_accountsLock)
				{
					if (m_registeredAccounts == null)
					{
						m_registeredAccounts = Accounts.Load(AccountsSettingsFullPath);
					}

					return m_registeredAccounts;
				}
			}
		}

		static ProductSettings m_instance = null;

		public static ProductSettings Instance
		{
			get
			{
				try
				{
					if (m_instance == null)
					{
						m_instance = Load(ProductSettingsFullPath);

						if (!String.IsNullOrEmpty(m_instance.VersionString))
						{
							// Clear all settings. In old version paths was relative
							var v = new Version(m_instance.VersionString);
							if (v < new Version("1.0.0.51"))
							{
								m_instance = new ProductSettings();
								m_registeredAccounts = new Accounts();
							}
						}
					}
				}
				catch (Exception ex)
				{
					// The path field is already set here because ProductSettingsFullPath was read
					// in the try block before loading started.
					string fileName = m_productSettingsFullPath;
					string copyOldSettings = fileName.Replace(".xml", ".old"); 
					
					// Copying with overwrite and then deleting means the next start finds no file
					// and loads defaults instead of failing again.
					File.Copy(fileName, copyOldSettings, true);
					File.Delete(fileName);

					Log.Warn("File ProductSettings.xml has been saved as ProductSettings.xml.OLD.CurrentDate because an error was detected", ex);
					
					m_instance = new ProductSettings();
				}
				return m_instance;
			}
		}

		#endregion

		/// <summary>
		/// CloudFolder is stored Base64-encoded, and CheckLocalPath compares and decodes it in that
		/// form.
		/// </summary>
		public static PairSettings GetDefaultPairSettings()
		{
			PairSettings result = new PairSettings();
			result.LocalFolder = DefaultSyncFolderFullPath;
			result.Name = DefaultSyncFolderName;
			result.CloudFolder = StringCodec.EncodeBase64(DefaultSyncFolderName);
			result.Active = true;
			return result;
		}

		/// <summary>
		/// A missing file gives default settings, but deserialization errors are not caught here;
		/// they propagate to the caller.
		/// </summary>
		public static ProductSettings Load(string fileName)
		{
			ProductSettings result;

			XmlSerializer xs = new XmlSerializer(typeof(ProductSettings));
			// Отследим файлы, которых еще нет:
			if (!File.Exists(fileName))
				return new ProductSettings();

			using (FileStream fs = File.OpenRead(fileName))
			{
				result = (ProductSettings)xs.Deserialize(fs);
			}

			return result;
		}

		/// <summary>
		/// Returns an empty string when the folder can be used, otherwise a formatted message. A
		/// folder that does not exist is rejected before any pair is checked. Only pairs of the
		/// same account are compared, and the pair whose folder equals oldLocalFolder is skipped.
		/// The loop stops at the first conflict.
		/// </summary>
		public static string CheckLocalPath(string oldLocalFolder, string accountId, string localFolder, string cloudFolder)
		{
			// способы, как зациклить диск:
			// subst <path>: <drive>:\<path>\; file:///<drive>:/<path>/; 

			string message = String.Empty;
			// A trailing separator makes the containment tests match whole folder names. For
			// example, C:\Sync\ is not found inside C:\Sync2\, but it is found inside
			// C:\Sync\Sub\.
			oldLocalFolder += Path.DirectorySeparatorChar;
			localFolder += Path.DirectorySeparatorChar;

			if (Directory.Exists(localFolder))
			{
				List<PairSettings> ps = Instance.PairSettings;
				int n = ps.Count;

				if (ps != null && n > 0)
				{
					for (int i = 0; i < n; i++)
					{
						// The pair being edited (its old local folder) does not collide with itself.
						if (ps[i].AccountID.ToString() == accountId && ps[i].LocalFolder + Path.DirectorySeparatorChar != oldLocalFolder)
						{
							string pairFolder = ps[i].LocalFolder + Path.DirectorySeparatorChar;

							// Both directions are tested, so a new folder inside an existing
							// pair's folder conflicts, and so does one that contains it.
							if (localFolder.Contains(pairFolder) || pairFolder.Contains(localFolder))
							{
								// Для редактирования существующей паре
								if (oldLocalFolder != localFolder)
								{
									message = String.Format(Resources.strNotValidPathAlreadyInUse, localFolder);
									break;
								}
							}

							// Чтоб кэс кз папки вообще не выбирался
							if (cloudFolder == ps[i].CloudFolder)
							{
								if (oldLocalFolder != localFolder)
								{
									message = String.Format(Resources.strNotValidPathCloudFolderAlreadyInUse, StringCodec.DecodeBase64(cloudFolder), ps[i].LocalFolder);
									break;
								}
							}
						}
					}
				}
			}
			else
			{
				message = String.Format(Resources.strNotValidPathNotExists, localFolder);

			}
			return message;
		}


		/// <summary>
		/// Raised only after a successful write, by Save(fileName).
		/// </summary>
		public event EventHandler<EventArgs> Saved;
		public void OnSaved()
		{
			if (this.Saved != null)
				this.Saved(this, new EventArgs());
		}

		/// <summary>
		/// Writes accounts first, then product settings, and then pauses sync.
		/// </summary>
		public static void Save()
		{
			RegisteredAccounts.Save(AccountsSettingsFullPath);
			Instance.Save(ProductSettingsFullPath);
			SyncManager.SetSyncPaused(true);
		}

		/// <summary>
		/// Stamps the current assembly version into VersionString and writes under a per-file
		/// FileLock. FileMode.Create truncates an existing file, and FileShare.Read lets readers
		/// open it during the write. Errors are logged and swallowed, so callers get no failure
		/// signal and Saved is not raised. The file is unlocked in every case.
		/// </summary>
		public void Save(string fileName)
		{
			Log.Info(String.Format("Save product settings to: '{0}'", fileName));
			this.VersionString = Version;
			try
			{
				FileLock.Lock(fileName);

				DirectoryInfo di = new DirectoryInfo(Path.GetDirectoryName(fileName));

				if (!di.Exists)
				{
					di.Create();
				}

				using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
				{
					XmlSerializer.Serialize(fs, this);
				}
				OnSaved();
			}
			catch (Exception e)
			{
				Log.Error("Failed to save settings", e);
			}
			finally {
				FileLock.Unlock(fileName);
			}
		}

		/// <summary>
		/// One serializer is built on first use and shared by every Save call.
		/// </summary>
		static protected System.Xml.Serialization.XmlSerializer XmlSerializer
		{
			get
			{
				if (s_serializer == null)
				{
					s_serializer = new System.Xml.Serialization.XmlSerializer(
						typeof(ProductSettings));
				}
				return s_serializer;
			}
		}

		/// <summary>
		/// Creates default logging options on first read, so callers never see null while
		/// m_savePreferences is true. When m_savePreferences is false the getter returns null, and
		/// the serializer leaves the element out.
		/// </summary>
		[XmlElement("LoggingOptions")]
		public LoggingOptions LoggingOptions
		{
			get
			{
				if (!m_savePreferences)
				{
					return null;
				}

				if (m_loggingOptions == null)
				{
					m_loggingOptions = new LoggingOptions();
				}

				return m_loggingOptions;
			}
			set
			{
				m_loggingOptions = value;
			}
		}

		static System.Xml.Serialization.XmlSerializer s_serializer;

		private bool m_savePreferences = true;

		public event EventHandler PairSettingsCollectionChanged;
		public void OnPairSettingsCollectionChanged()
		{
			if (PairSettingsCollectionChanged != null)
				PairSettingsCollectionChanged(this, EventArgs.Empty);
		}


	}
}
