/*
 * Holds the proxy options as plain fields set one at a time, and Apply turns them into the proxy
 * in use. Setters change nothing until Apply runs. Apply both keeps the result for GetWebProxy,
 * where the S3 client reads it when it is built, and installs it as WebRequest.DefaultWebProxy for
 * other web requests.
 */
using System.Net;

namespace TorbeRo.Client
{
    /// <summary>
    /// HTTP proxy of the storage client and the web services. Apply() makes the values current.
    /// </summary>
    public class ProxyConfiguration
    {
        private bool m_useProxy;
        private bool m_useDefault;
        private string m_address;
        private int m_port;
        private bool m_useAuthentication;
        private string m_userName;
        private string m_domain;
        private string m_password;
        private IWebProxy m_webProxy;

        public void SetUseProxy(bool value) { m_useProxy = value; }
        public void SetUseDefault(bool value) { m_useDefault = value; }
        public void SetAddress(string value) { m_address = value; }
        public void SetPort(int value) { m_port = value; }
        public void SetUseAuthentication(bool value) { m_useAuthentication = value; }
        public void SetUserName(string value) { m_userName = value; }
        public void SetDomain(string value) { m_domain = value; }
        public void SetPassword(string value) { m_password = value; }
        public bool GetUseProxy() { return m_useProxy; }
        public bool GetUseDefault() { return m_useDefault; }
        public bool GetUseAuthentication() { return m_useAuthentication; }

        /// <summary>
        /// The proxy that requests go through; null when they go direct.
        /// </summary>
        public IWebProxy GetWebProxy()
        {
            return m_webProxy;
        }

        public void Apply()
        {
            IWebProxy proxy = null;
            if (m_useProxy)
            {
                // The system proxy is used when asked for or when no address is set. For example,
                // UseProxy with an empty address falls back to the system proxy even if UseDefault
                // is false.
                proxy = m_useDefault || string.IsNullOrEmpty(m_address)
                    ? WebRequest.GetSystemWebProxy()
                    : new WebProxy(m_address, m_port);
                // Explicit credentials take precedence. Default credentials are added only when
                // UseDefault is set, not when the system proxy was chosen only because the address
                // is empty.
                if (m_useAuthentication)
                    proxy.Credentials = new NetworkCredential(m_userName, m_password, m_domain);
                else if (m_useDefault)
                    proxy.Credentials = CredentialCache.DefaultCredentials;
            }
            m_webProxy = proxy;
            // With proxying off, m_webProxy stays null so GetWebProxy reports "go direct". The
            // global default gets an address-less WebProxy instead of null, which sends requests
            // direct.
            WebRequest.DefaultWebProxy = proxy ?? new WebProxy();
        }
    }
}
