/*
 * Builds and caches a shared table of the supported cloud storage kinds, and two image lists taken
 * from it. It also holds the routines that fill S3-style account settings. The image lists read
 * the table through StoragesResources, so the table is built first. The entry's delegates call the
 * import and override methods.
 */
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
		/// <summary>
		/// Null until StoragesResources is first read. After that it holds one entry, keyed by
		/// CloudType.AmazonS3, and is reused.
		/// </summary>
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
						ImageAdd32 = new Bitmap(32, 32), // blank: no add picture of its own ships
						ImportAccountSettings = delegate(XmlNode xmlNode, string masterPassword)
						{
							// Turns the three-argument importer into the entry's two-argument
							// handler by fixing the settings type to S3Settings.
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
					// Each image is keyed by the CloudType name, so the AmazonS3 entry is stored
					// under "AmazonS3" and callers can look it up by that key.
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
						// Each entry adds two images: the plain one under the type name and the
						// add picture under that name plus "_add", such as "AmazonS3_add".
						CloudStorageHelper.m_imageList32.Images.Add(current.Key.ToString() + "_add", current.Value.ImageAdd32);
					}
				}
				return CloudStorageHelper.m_imageList32;
			}
		}
		public static Settings ImportS3Settings(XmlNode xmlNode, string masterPassword, Type settingsType)
		{
			// settingsType must be S3Settings or a type derived from it, with a public
			// parameterless constructor. A missing Name, AWSKey, UseSSL or AWSSecret child makes
			// the indexer return null, and reading InnerText then throws.
			S3Settings s3Settings = (S3Settings)Activator.CreateInstance(settingsType);
			s3Settings.Name = xmlNode["Name"].InnerText;
			s3Settings.AWSKey = xmlNode["AWSKey"].InnerText;
			// Convert.ToBoolean accepts only "True" or "False" text, in any case; any other text
			// throws FormatException.
			s3Settings.UseSSL = Convert.ToBoolean(xmlNode["UseSSL"].InnerText);
			// With a master password the secret is decrypted twice: PasswordCipher first, then
			// Settings.Decrypt. An empty password counts as no password.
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
			// Reads everything the S3 import reads, then also reads the ServicePoint element.
			S3Settings s3Settings = (S3Settings)CloudStorageHelper.ImportS3Settings(xmlNode, masterPassword, settingsType);
		    s3Settings.ServicePoint = xmlNode["ServicePoint"].InnerText;
		    return s3Settings;
		}
		public static void SetCmdS3Settings(Settings accountSettings, string accessKey, string secretKey, string servicePoint, string authService, string rackspaceAccountType, bool? useSSL)
		{
			// Each override is applied only when it is given. A null or empty string, or a null
			// useSSL, keeps the current value. accountSettings must be an S3SettingsBase.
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
	}
}
