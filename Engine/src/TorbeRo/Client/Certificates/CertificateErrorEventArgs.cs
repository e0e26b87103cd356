using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace TorbeRo.Client.Certificates
{
    /// <summary>
    /// A server certificate that failed validation. A handler sets IsTrusted to accept it; an accepted certificate
    /// is remembered for its host.
    /// </summary>
    public class CertificateErrorEventArgs : EventArgs
    {
        public CertificateErrorEventArgs(string host, X509Certificate2 certificate, SslPolicyErrors policyErrors)
        {
            Host = host;
            Certificate = certificate;
            PolicyErrors = policyErrors;
        }

        public string Host { get; private set; }
        public X509Certificate2 Certificate { get; private set; }
        public SslPolicyErrors PolicyErrors { get; private set; }
        public bool IsTrusted { get; set; }
    }
}
