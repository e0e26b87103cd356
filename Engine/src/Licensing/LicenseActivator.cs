using System;

/// <summary>
/// Offline activation: the user mails the service key to the vendor and enters the activation key of the answer.
/// </summary>
public class LicenseActivator
{
    private readonly LicenseProviderBase m_provider;

    public LicenseActivator(LicenseProviderBase provider)
    {
        m_provider = provider;
    }

    /// <summary>
    /// Address the service key is mailed to.
    /// </summary>
    public string GetFromEmail()
    {
        return m_provider.GetSupportEmail();
    }

    public string GenerateServiceKey(string email, string licenseKey)
    {
        return m_provider.GetLocalInfo(email, licenseKey);
    }

    /// <summary>
    /// Stores the licence when <paramref name="activationKey"/> is the vendor's signature for this computer.
    /// </summary>
    public bool Activate(string email, string licenseKey, string activationKey, DateTime? expireDate, DateTime? createDate)
    {
        return m_provider.ActivateOffline(email, licenseKey, activationKey, expireDate, createDate);
    }
}
