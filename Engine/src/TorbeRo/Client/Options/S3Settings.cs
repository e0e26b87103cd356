using System.Xml.Serialization;
using TorbeRo.Base;

namespace TorbeRo.Client.Options
{
    /// <summary>
    /// Credentials and endpoint of an S3 account. The secret is kept encrypted in the file.
    /// </summary>
    public class S3SettingsBase : Settings
    {
        private string m_awsSecret;
        private string m_awsSecretEncrypted;

        public string AWSKey { get; set; }

        [XmlIgnore]
        public string AWSSecret
        {
            get
            {
                if (m_awsSecret == null && m_awsSecretEncrypted != null)
                    m_awsSecret = Decrypt(m_awsSecretEncrypted);
                return m_awsSecret;
            }
            set
            {
                m_awsSecret = value;
                m_awsSecretEncrypted = null;
            }
        }

        [XmlElement("AWSSecret")]
        public string AWSSecretEncrypted
        {
            get { return m_awsSecretEncrypted ?? (m_awsSecretEncrypted = Encrypt(m_awsSecret)); }
            set
            {
                m_awsSecretEncrypted = value;
                m_awsSecret = null;
            }
        }

        /// <summary>
        /// Endpoint URL of the S3 service; empty for Amazon's own.
        /// </summary>
        public string ServicePoint { get; set; }

        public bool UseSSL { get; set; } = true;

        public override CloudType CloudType
        {
            get { return CloudType.AmazonS3; }
        }
    }

    public class S3Settings : S3SettingsBase
    {
        public bool IsGovCloudAccount { get; set; }
    }
}
