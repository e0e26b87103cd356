/*
 * Describes one storage kind: its CloudType, display name, settings and settings-control types, 16
 * and 32 pixel images, and bucket wording. It also carries two delegates, one to import account
 * settings and one to override them. Every property simply gets or sets its backing field, with no
 * checks.
 */
using TorbeRo.Base;
using System;
using System.Drawing;
using System.Reflection;
namespace TorbeRo.Box.TrayApp.Utils
{
	[Obfuscation]
	public class StorageResources
	{
		private CloudType m_cloudType;
		private string m_displayName;
		private Type m_settingsControlType;
		private Type m_settingsType;
		/// <summary>
		/// The three bucket strings start from the shared resource text when an instance is
		/// created. Entries that never set them therefore show the same wording, and a setter
		/// changes it for that instance only.
		/// </summary>
		private string m_bucketNameLabel = Properties.Resources.strBucketNameLabel;
		private string m_specifyBucketString = Properties.Resources.strSpecifyBucket;
		private string m_createBucketString = Properties.Resources.strCreateNewBucket;
		private Bitmap m_panelImage16;
		private Bitmap m_image16;
		private Bitmap m_image32;
		private Bitmap m_imageAdd32;
		/// <summary>
		/// Public fields, not properties. They stay null unless the creator assigns them, as
		/// CloudStorageHelper does for its entry.
		/// </summary>
		public ReadSettingsHandler ImportAccountSettings;
		public ApplySettingsHandler SetCmdAccountSettings;
		public CloudType CloudType
		{
			get
			{
				return this.m_cloudType;
			}
			set
			{
				this.m_cloudType = value;
			}
		}
		public Type SettingsType
		{
			get
			{
				return this.m_settingsType;
			}
			set
			{
				this.m_settingsType = value;
			}
		}
		public Type SettingsControlType
		{
			get
			{
				return this.m_settingsControlType;
			}
			set
			{
				this.m_settingsControlType = value;
			}
		}
		public string DisplayName
		{
			get
			{
				return this.m_displayName;
			}
			set
			{
				this.m_displayName = value;
			}
		}
		public string BucketNameLabel
		{
			get
			{
				return this.m_bucketNameLabel;
			}
			set
			{
				this.m_bucketNameLabel = value;
			}
		}
		public string SpecifyBucketString
		{
			get
			{
				return this.m_specifyBucketString;
			}
			set
			{
				this.m_specifyBucketString = value;
			}
		}
		public string CreateBucketString
		{
			get
			{
				return this.m_createBucketString;
			}
			set
			{
				this.m_createBucketString = value;
			}
		}
		public Bitmap Image16
		{
			get
			{
				return this.m_image16;
			}
			set
			{
				this.m_image16 = value;
			}
		}
		public Bitmap Image32
		{
			get
			{
				return this.m_image32;
			}
			set
			{
				this.m_image32 = value;
			}
		}
		public Bitmap ImageAdd32
		{
			get
			{
				return this.m_imageAdd32;
			}
			set
			{
				this.m_imageAdd32 = value;
			}
		}
	}
}
