/*
 * Proxy configuration that is serialized with settings and pushed into the application-wide proxy
 * configuration by Apply. The password is held in two forms, plain and encrypted. Each form is
 * derived lazily from the other, and setting one clears the other so that the next read rebuilds
 * it.
 */
using System;
using System.Reflection;
using TorbeRo.Client;
using TorbeRo.Client.Options;

namespace TorbeRo.Box.Engine
{
	[Serializable]
	[Obfuscation]
	public class ProxySettings
	{
		/// <summary>
		/// Defaults: use a proxy, use the system default, port 80 and no authentication.
		/// </summary>
		private bool m_useProxy = true;
		private bool m_useDefault = true;
		private string m_address = String.Empty;
		private int m_port = 80;
		private bool m_useAuthentication = false;
		private string m_user = String.Empty;
		private string m_domain = String.Empty;
		private string m_password ;
		private string m_passwordEncrypted ;

		public bool UseProxy
		{
			get { return m_useProxy; }
			set { m_useProxy = value; }
		}
		public bool UseDefault
		{
			get { return m_useDefault; }
			set { m_useDefault = value; }
		}

		public string Address
		{
			get { return m_address; }
			set { m_address = value; }
		}
		public int Port
		{
			get { return m_port; }
			set { m_port = value; }
		}
		public bool UseAuthentication
		{
			get { return m_useAuthentication; }
			set { m_useAuthentication = value; }
		}
		public string User
		{
			get { return m_user; }
			set { m_user = value; }
		}
		/// <summary>
		/// Decrypted on first read. A decryption failure yields an empty string, and that result is
		/// cached until a new password or encrypted value is set.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public string Password
		{
			get
			{
				if (m_password == null)
				{
					try
					{
						m_password = Settings.Decrypt(m_passwordEncrypted);
					}
					catch
					{
						m_password = String.Empty;
					}
				}
				return m_password;
			}
			// Clearing the encrypted copy makes the next serialization encrypt this new value.
			set
			{
				m_password = value;
				m_passwordEncrypted = null;
			}
		}
		
		/// <summary>
		/// This encrypted form is what gets written as the Password element. Deserializing sets it
		/// and clears the plain copy, so the password is decrypted only when it is first read.
		/// </summary>
		[System.Xml.Serialization.XmlElement("Password")]
		public string PasswordEncrypted
		{
			get
			{
				if (m_passwordEncrypted == null)
				{
					m_passwordEncrypted = Settings.Encrypt(m_password);
				}
				return m_passwordEncrypted;
			}
			set
			{
				m_passwordEncrypted = value;
				m_password = null;
			}
		}

		public string Domain
		{
			get { return m_domain; }
			set { m_domain = value; }
		}

		/// <summary>
		/// Copies the password through the plain property, so the source is decrypted if needed and
		/// this object re-encrypts when it is next serialized.
		/// </summary>
		public void CopyFrom(ProxySettings source)
		{
			this.UseProxy = source.UseProxy;
			this.UseDefault = source.UseDefault;
			this.Address = source.Address;
			this.Port = source.Port;
			this.UseAuthentication = source.UseAuthentication;
			this.Domain = source.Domain;
			this.User = source.User;
			this.Password = source.Password;
		}

		/// <summary>
		/// Every value is set on the shared configuration before its Apply runs, so the proxy takes
		/// effect with all fields at once. The debug log records only the three flags, not the
		/// address, user or password.
		/// </summary>
		public void Apply()
		{
			ProxyConfiguration proxySettings = AppContext.GetInstance().GetSettings().Proxy;
            proxySettings.SetUseProxy(UseProxy);
            proxySettings.SetUseDefault(UseDefault);
            proxySettings.SetAddress(Address);
            proxySettings.SetPort(Port);
            proxySettings.SetUseAuthentication(UseAuthentication);
            proxySettings.SetUserName(User);
            proxySettings.SetDomain(Domain);
            proxySettings.SetPassword(Password);
			Log.Debug(String.Format("Apply proxy. Use specified proxy settings: {0}, use default proxy: {1}, use specified user credentials: {2}", 
				proxySettings.GetUseProxy(), proxySettings.GetUseDefault(), proxySettings.GetUseAuthentication()));
			proxySettings.Apply();
		}
	}
}
