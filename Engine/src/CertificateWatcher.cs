using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using TorbeRo.Base.Options.Certificates;
using TorbeRo.Client.Certificates;

/// <summary>
/// Process-wide check of server certificates (ServicePointManager, which the storage client's and the web services'
/// requests go through): a certificate that fails validation is accepted when it is in the ignore list, else the
/// CertificateError handlers are asked; one they trust is added to the list and saved.
/// </summary>
public class CertificateWatcher
{
    private static readonly CertificateWatcher s_instance = new CertificateWatcher();
    private static Func<SslIgnoreListInOptions> s_ignoreListLoader;
    private static SslIgnoreListInOptions s_ignoreList;
    private static readonly object s_lock = new object();

    private event EventHandler<CertificateErrorEventArgs> CertificateError;

    public static CertificateWatcher GetInstance()
    {
        return s_instance;
    }

    /// <summary>
    /// Loads the ignore list; it is called when a certificate first fails validation.
    /// </summary>
    public static Func<SslIgnoreListInOptions> IgnoreListLoader
    {
        get { return s_ignoreListLoader; }
        set
        {
            lock (s_lock)
            {
                s_ignoreListLoader = value;
                s_ignoreList = null;
            }
        }
    }

    public void SetEnabled(bool enabled)
    {
        ServicePointManager.ServerCertificateValidationCallback -= ValidateCertificate;
        if (enabled)
            ServicePointManager.ServerCertificateValidationCallback += ValidateCertificate;
    }

    public void AddCertificateErrorHandler(EventHandler<CertificateErrorEventArgs> handler)
    {
        CertificateError += handler;
    }

    public void RemoveCertificateErrorHandler(EventHandler<CertificateErrorEventArgs> handler)
    {
        CertificateError -= handler;
    }

    private bool ValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        if (sslPolicyErrors == SslPolicyErrors.None)
            return true;
        if (certificate == null)
            return false;

        var request = sender as WebRequest;
        string host = request != null ? request.RequestUri.Host : String.Empty;
        lock (s_lock)
        {
            if (s_ignoreList == null && s_ignoreListLoader != null)
                s_ignoreList = s_ignoreListLoader();
            if (s_ignoreList != null && s_ignoreList.Contains(host, certificate))
                return true;
        }

        var handler = CertificateError;
        if (handler == null)
        {
            Log.Warn(String.Format("Server certificate of '{0}' is not trusted: {1}", host, sslPolicyErrors));
            return false;
        }

        var e = new CertificateErrorEventArgs(host, new X509Certificate2(certificate), sslPolicyErrors);
        handler(this, e);
        if (!e.IsTrusted)
            return false;

        lock (s_lock)
        {
            if (s_ignoreList != null)
            {
                s_ignoreList.Add(host, certificate);
                s_ignoreList.Save();
            }
        }
        return true;
    }
}
