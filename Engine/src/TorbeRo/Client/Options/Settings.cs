using System;
using System.Xml.Serialization;
using TorbeRo.Base;

namespace TorbeRo.Client.Options
{
    /// <summary>
    /// Base of the settings of one storage account, as kept in Accounts.xml.
    /// </summary>
    public abstract class Settings : ICloneable
    {
        // Key of the secrets kept at rest in the settings files.
        private const string SecretsPassword = "TorbeRo.Client.Options.Settings";

        private string m_id;

        public string ID
        {
            get { return m_id ?? (m_id = Guid.NewGuid().ToString()); }
            set { m_id = value; }
        }

        public string Name { get; set; }

        [XmlIgnore]
        public virtual CloudType CloudType
        {
            get { return CloudType.NotDefined; }
        }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        public static string Encrypt(string text)
        {
            return text == null ? null : PasswordCipher.Encrypt(text, SecretsPassword);
        }

        public static string Decrypt(string text)
        {
            return text == null ? null : PasswordCipher.Decrypt(text, SecretsPassword);
        }
    }
}
