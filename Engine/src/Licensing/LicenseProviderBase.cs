using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Answer codes of the vendor's activation, trial and release services.
/// </summary>
public enum ActivationResult
{
    Success = 0,
    // Odd codes: the trial or key was already used (TryStartTrial tests bit 0).
    AlreadyUsed = 1,
    Refused = 2,
    NotActivated = 4,
    TrialSuccess = 8,
}

/// <summary>
/// Outcome of checking the stored trial key.
/// </summary>
public enum ValidationResult
{
    Valid,
    NoKey,
    InvalidKey,
    Expired,
}

/// <summary>
/// Licence state as the dialogs show it.
/// </summary>
public enum LicenseState
{
    NotActivated,
    Registered,
    // A trial key was received (About shows its end date).
    Trial,
    ActiveTrial,
    TrialExpired,
    // The stored trial key failed the check.
    ErrorExpired,
    // The licence data could not be read.
    Error,
}

/// <summary>
/// A product's licence: the product supplies its ids, stored keys and dates and the server calls; this base
/// builds the information the vendor signs and checks keys against the vendor's signature.
/// </summary>
public abstract class LicenseProviderBase
{
    public abstract string GetSystemInfo();
    public abstract string GetProductId();
    public abstract string GetAppVersion();
    public abstract string GetBuyPageUrl();
    public abstract string GetSupportEmail();
    public abstract string GetTrialKey();
    public abstract DateTime GetTrialStartDate();
    public abstract string GetUserEmail();
    protected abstract void SaveLicense(string email, string activateKey, DateTime? licenseExpireDate, string licenseKey, DateTime? renewExpireDate);
    public abstract DateTime GetTrialEndDate();
    public abstract DateTime GetLocalTrialEndDate();
    public abstract bool TryStartTrial(string email, string trialCode, out string errMsg);
    public abstract bool TryActivateKey(string email, string activateKey, out string errMsg);
    public abstract bool IsValid();
    public abstract ActivationResult ReleaseActivation();

    /// <summary>
    /// Operating system name sent with an activation request.
    /// </summary>
    public static string GetPlatformName()
    {
        return Environment.OSVersion.VersionString + (Environment.Is64BitOperatingSystem ? " 64-bit" : " 32-bit");
    }

    /// <summary>
    /// Hash that identifies this computer and user.
    /// </summary>
    public static string GetMachineHash()
    {
        string machine = string.Join("|", Environment.MachineName, Environment.UserName, GetPlatformName(), Environment.ProcessorCount);
        using (SHA1 sha = SHA1.Create())
        {
            return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(machine))).Replace("-", "");
        }
    }

    /// <summary>
    /// What the trial service signs as the trial key: product, computer and the trial's start time.
    /// </summary>
    public string GetTrialLocalInfo(DateTime nowUtc)
    {
        return Encode(GetProductId(), GetMachineHash(), GetAppVersion(), GetSystemInfo(), nowUtc.ToString("o"));
    }

    /// <summary>
    /// What the activation service signs as the licence key: product, computer, e-mail and the user's key.
    /// Offline activation sends it to the vendor as the service key.
    /// </summary>
    public string GetLocalInfo(string email, string activateKey)
    {
        return Encode(GetProductId(), GetMachineHash(), email, activateKey, GetAppVersion());
    }

    /// <summary>
    /// True when <paramref name="licenseKey"/> is the vendor's signature over this computer's local info and the
    /// licence dates, and the licence has not expired.
    /// </summary>
    public bool IsValidKey(string email, string activateKey, string licenseKey, DateTime? licenseExpireDate, DateTime? licenseCreateDate)
    {
        if (string.IsNullOrEmpty(licenseKey) || (licenseExpireDate.HasValue && licenseExpireDate.Value < DateTime.Now))
            return false;
        return VerifySignature(Encode(GetLocalInfo(email, activateKey), Format(licenseExpireDate), Format(licenseCreateDate)), licenseKey);
    }

    /// <summary>
    /// Takes the activation service's answer: stores the licence when its licence key verifies. The licence type,
    /// restriction values and activation id of the answer are kept by nothing in the product.
    /// </summary>
    protected bool Activate(string email, string activateKey, int licenseType, string activationKey, string licenseKey,
        DateTime renewExpireDate, int restrictionValue1, int restrictionValue2, DateTime? licenseExpireDate, out string errMsg)
    {
        if (!IsValidKey(email, activateKey, licenseKey, licenseExpireDate, null))
        {
            errMsg = string.Format("The license key could not be activated on this computer. Please contact {0}.", GetSupportEmail());
            return false;
        }
        SaveLicense(email, activateKey, licenseExpireDate, licenseKey, renewExpireDate);
        errMsg = "The product has been activated.";
        return true;
    }

    /// <summary>
    /// Offline activation: stores the licence when the vendor's activation key verifies.
    /// </summary>
    internal bool ActivateOffline(string email, string activateKey, string activationKey, DateTime? licenseExpireDate, DateTime? licenseCreateDate)
    {
        if (!IsValidKey(email, activateKey, activationKey, licenseExpireDate, licenseCreateDate))
            return false;
        SaveLicense(email, activateKey, licenseExpireDate, activationKey, null);
        return true;
    }

    /// <summary>
    /// True when the trial key is the trial service's signature over the trial's local info and e-mail.
    /// </summary>
    internal bool IsValidTrialKey()
    {
        return VerifySignature(Encode(GetTrialLocalInfo(GetTrialStartDate()), GetUserEmail()), GetTrialKey());
    }

    /// <summary>
    /// A key is valid only when it is the vendor's signature over <paramref name="data"/>. The vendor's public key
    /// is not part of this project, so no key verifies.
    /// </summary>
    private static bool VerifySignature(string data, string signature)
    {
        return false;
    }

    private static string Format(DateTime? date)
    {
        return date.HasValue ? date.Value.ToString("yyyy-MM-dd") : string.Empty;
    }

    private static string Encode(params string[] fields)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Join("\n", fields)));
    }
}
