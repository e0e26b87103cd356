using TorbeRo.Base;
using TorbeRo.Box.TrayApp.Controls.Options.Accounts;
using TorbeRo.Box.TrayApp.Properties;
using TorbeRo.Client.Options;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
namespace TorbeRo.Box.TrayApp.Utils
{
    [Obfuscation]
	public class CloudStorageHelper
	{
		private static Dictionary<CloudType, StorageResources> m_storagesResources = null;
		private static ImageList m_imageList16 = null;
		private static ImageList m_imageList32 = null;
		public static Dictionary<CloudType, StorageResources> StoragesResources
		{
			get
			{
				if (CloudStorageHelper.m_storagesResources == null)
				{
					CloudStorageHelper.m_storagesResources = new Dictionary<CloudType, StorageResources>();
					CloudStorageHelper.m_storagesResources.Add(CloudType.AmazonS3, new StorageResources
					{
						CloudType = CloudType.AmazonS3,
						SettingsType = typeof(S3Settings),
						SettingsControlType = typeof(S3Options),
						DisplayName = "Amazon S3",
						Image16 = Properties.Resources.amazon16,
						Image32 = Properties.Resources.amazon32,
						ImportAccountSettings = delegate(XmlNode xmlNode, string masterPassword)
						{
							return CloudStorageHelper.ImportS3Settings(xmlNode, masterPassword, typeof(S3Settings));
						},
						SetCmdAccountSettings = new ApplySettingsHandler(CloudStorageHelper.SetCmdS3Settings),
					});
				}
				return CloudStorageHelper.m_storagesResources;
			}
		}
		public static ImageList ImageList16
		{
			get
			{
				if (CloudStorageHelper.m_imageList16 == null)
				{
					CloudStorageHelper.m_imageList16 = new ImageList
					{
						ImageSize = new Size(16, 16),
						ColorDepth = ColorDepth.Depth32Bit,
					};
					foreach (KeyValuePair<CloudType, StorageResources> current in CloudStorageHelper.StoragesResources)
					{
						CloudStorageHelper.m_imageList16.Images.Add(current.Key.ToString(), current.Value.Image16);
					}
				}
				return CloudStorageHelper.m_imageList16;
			}
		}
		public static ImageList ImageList32
		{
			get
			{
				if (CloudStorageHelper.m_imageList32 == null)
				{
					CloudStorageHelper.m_imageList32 = new ImageList
					{
						ImageSize = new Size(32, 32),
						ColorDepth = ColorDepth.Depth32Bit,
					};
					foreach (KeyValuePair<CloudType, StorageResources> current in CloudStorageHelper.StoragesResources)
					{
						CloudStorageHelper.m_imageList32.Images.Add(current.Key.ToString(), current.Value.Image32);
						CloudStorageHelper.m_imageList32.Images.Add(current.Key.ToString() + "_add", current.Value.ImageAdd32);
					}
				}
				return CloudStorageHelper.m_imageList32;
			}
		}
		public static Settings ImportOpenStackSettings(XmlNode xmlNode, string masterPassword, Type settingsType)
		{
			OpenStackSettings openStackSettings = (OpenStackSettings)Activator.CreateInstance(settingsType);
			openStackSettings.Name = xmlNode["Name"].InnerText;
			openStackSettings.AuthEndpoint = xmlNode["AuthEndpoint"].InnerText;
			openStackSettings.UserName = xmlNode["UserName"].InnerText;
			if (xmlNode["AuthType"] != null)
			{
				openStackSettings.AuthType = (OpenStackSettings.AuthTypes)Enum.Parse(typeof(OpenStackSettings.AuthTypes), xmlNode["AuthType"].InnerText);
			}
			if (xmlNode["TenantType"] != null)
			{
				openStackSettings.TenantType = (OpenStackSettings.TenantTypes)Enum.Parse(typeof(OpenStackSettings.TenantTypes), xmlNode["TenantType"].InnerText);
			}
			if (xmlNode["Tenant"] != null)
			{
				openStackSettings.Tenant = xmlNode["Tenant"].InnerText;
			}
			if (xmlNode["UseInternalUrls"] != null)
			{
				openStackSettings.UseInternalUrls = Convert.ToBoolean(xmlNode["UseInternalUrls"].InnerText);
			}
			if (xmlNode["RegionSeparator"] != null)
			{
				openStackSettings.RegionSeparatorString = xmlNode["RegionSeparator"].InnerText;
			}
			if (!string.IsNullOrEmpty(masterPassword))
			{
				string encryptedText = PasswordCipher.Decrypt(xmlNode["ApiAccessKey"].InnerText, masterPassword);
				openStackSettings.ApiKey = Settings.Decrypt(encryptedText);
			}
			else
			{
				openStackSettings.ApiKey = Settings.Decrypt(xmlNode["ApiAccessKey"].InnerText);
			}
			return openStackSettings;
		}
		public static Settings ImportS3Settings(XmlNode xmlNode, string masterPassword, Type settingsType)
		{
			S3Settings s3Settings = (S3Settings)Activator.CreateInstance(settingsType);
			s3Settings.Name = xmlNode["Name"].InnerText;
			s3Settings.AWSKey = xmlNode["AWSKey"].InnerText;
			s3Settings.UseSSL = Convert.ToBoolean(xmlNode["UseSSL"].InnerText);
			if (!string.IsNullOrEmpty(masterPassword))
			{
				string encryptedText = PasswordCipher.Decrypt(xmlNode["AWSSecret"].InnerText, masterPassword);
				s3Settings.AWSSecret = Settings.Decrypt(encryptedText);
			}
			else
			{
				s3Settings.AWSSecret = Settings.Decrypt(xmlNode["AWSSecret"].InnerText);
			}
			return s3Settings;
		}
		public static Settings ImportScalitySettings(XmlNode xmlNode, string masterPassword, Type settingsType)
		{
			S3Settings s3Settings = (S3Settings)CloudStorageHelper.ImportS3Settings(xmlNode, masterPassword, settingsType);
		    s3Settings.ServicePoint = xmlNode["ServicePoint"].InnerText;
		    return s3Settings;
		}
		public static Settings ImportAzureSettings(XmlNode xmlNode, string masterPassword, Type settingsType)
		{
			AzureSettings azureSettings = (AzureSettings)Activator.CreateInstance(settingsType);
			azureSettings.Name = xmlNode["Name"].InnerText;
			azureSettings.Account = xmlNode["Account"].InnerText;
			azureSettings.UseSSL = Convert.ToBoolean(xmlNode["UseSSL"].InnerText);
			azureSettings.IsDevStoreAccount = Convert.ToBoolean(xmlNode["IsDevStoreAccount"].InnerText);
			if (!string.IsNullOrEmpty(masterPassword))
			{
				string encryptedText = PasswordCipher.Decrypt(xmlNode["SharedKey"].InnerText, masterPassword);
				azureSettings.SharedKey = Settings.Decrypt(encryptedText);
			}
			else
			{
				azureSettings.SharedKey = Settings.Decrypt(xmlNode["SharedKey"].InnerText);
			}
			return azureSettings;
		}
		public static void SetCmdS3Settings(Settings accountSettings, string accessKey, string secretKey, string servicePoint, string authService, string rackspaceAccountType, bool? useSSL)
		{
			if (!string.IsNullOrEmpty(accessKey))
			{
				((S3SettingsBase)accountSettings).AWSKey = accessKey;
			}
			if (!string.IsNullOrEmpty(secretKey))
			{
				((S3SettingsBase)accountSettings).AWSSecret = secretKey;
			}
			if (!string.IsNullOrEmpty(servicePoint))
			{
				((S3SettingsBase)accountSettings).ServicePoint = servicePoint;
			}
			if (useSSL.HasValue)
			{
				((S3SettingsBase)accountSettings).UseSSL = useSSL.Value;
			}
		}
		public static void SetCmdAzureSettings(Settings accountSettings, string accessKey, string secretKey, string servicePoint, string authService, string rackspaceAccountType, bool? useSSL)
		{
			if (!string.IsNullOrEmpty(accessKey))
			{
				((AzureSettings)accountSettings).Account = accessKey;
			}
			if (!string.IsNullOrEmpty(secretKey))
			{
				((AzureSettings)accountSettings).SharedKey = secretKey;
			}
			if (useSSL.HasValue)
			{
				((AzureSettings)accountSettings).UseSSL = useSSL.Value;
			}
		}
		public static void SetCmdGoogleSettings(Settings accountSettings, string accessKey, string secretKey, string servicePoint, string authService, string rackspaceAccountType, bool? useSSL)
		{
			if (!string.IsNullOrEmpty(accessKey))
			{
				((GoogleSettings)accountSettings).AccessKey = accessKey;
			}
			if (!string.IsNullOrEmpty(secretKey))
			{
				((GoogleSettings)accountSettings).SecretKey = secretKey;
			}
			if (useSSL.HasValue)
			{
				((GoogleSettings)accountSettings).UseSSL = useSSL.Value;
			}
		}
		public static void SetCmdOpenStackSettings(Settings accountSettings, string accessKey, string secretKey, string servicePoint, string authService, string rackspaceAccountType, bool? useSSL)
		{
			if (!string.IsNullOrEmpty(accessKey))
			{
				((OpenStackSettings)accountSettings).UserName = accessKey;
			}
			if (!string.IsNullOrEmpty(secretKey))
			{
				((OpenStackSettings)accountSettings).ApiKey = secretKey;
			}
			if (!string.IsNullOrEmpty(authService))
			{
				((OpenStackSettings)accountSettings).AuthEndpoint = authService;
			}
		}
		public static void SetCmdRackspaceSettings(Settings accountSettings, string accessKey, string secretKey, string servicePoint, string authService, string rackspaceAccountType, bool? useSSL)
		{
			CloudStorageHelper.SetCmdOpenStackSettings(accountSettings, accessKey, secretKey, servicePoint, authService, rackspaceAccountType, useSSL);
			if (string.IsNullOrEmpty(rackspaceAccountType))
			{
				throw new Exception("Account type for Rackspace storage is not specified.");
			}
			AccountType accountType;
			if (!Enum.TryParse<AccountType>(rackspaceAccountType, true, out accountType))
			{
				throw new Exception(string.Format("Invalid Rackspace storage type: '{0}'.", rackspaceAccountType));
			}
			((RackSpaceSettings)accountSettings).AccountType = accountType;
			if (accountType == AccountType.RackspaceUK)
			{
				((OpenStackSettings)((RackSpaceSettings)accountSettings)).AuthEndpoint = "https://lon.auth.api.rackspacecloud.com/v1.0";
				return;
			}
			((OpenStackSettings)((RackSpaceSettings)accountSettings)).AuthEndpoint = "https://auth.api.rackspacecloud.com/v1.0";
		}
	}
}
