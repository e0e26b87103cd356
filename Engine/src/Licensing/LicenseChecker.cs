using System;
using System.Text.RegularExpressions;

/// <summary>
/// Licence queries and actions of the dialogs, answered by the provider <typeparamref name="T"/>.
/// </summary>
public class LicenseChecker<T> : Singleton<T> where T : LicenseProviderBase, new()
{
    /// <summary>
    /// OEM builds lock the user's e-mail address; this build does not.
    /// </summary>
    public static bool OEMLockEmail { get; set; }

    /// <summary>
    /// Reads the computer's details that licence requests carry; false when they cannot be read.
    /// </summary>
    public static bool InitializeEnvironmentVars()
    {
        try
        {
            return !string.IsNullOrEmpty(LicenseProviderBase.GetMachineHash());
        }
        catch (Exception e)
        {
            Log.Error("Failed to read the computer's details", e);
            return false;
        }
    }

    public static bool ValidateEmailAddress(string email)
    {
        return Regex.IsMatch(email ?? string.Empty, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    }

    public static string GetHash()
    {
        return LicenseProviderBase.GetMachineHash();
    }

    public static bool IsRegistered()
    {
        return GetInstance().IsValid();
    }

    /// <summary>
    /// Registered, Trial (a trial key was received) or NotActivated.
    /// </summary>
    public static LicenseState GetLicenseState()
    {
        if (IsRegistered())
            return LicenseState.Registered;
        return string.IsNullOrEmpty(GetInstance().GetTrialKey()) ? LicenseState.NotActivated : LicenseState.Trial;
    }

    /// <summary>
    /// State of the trial: NotActivated, ActiveTrial, TrialExpired, ErrorExpired (key fails the check) or Error.
    /// </summary>
    public static LicenseState GetLicenseStatus()
    {
        try
        {
            switch (CheckLicense())
            {
                case ValidationResult.Valid:
                    return LicenseState.ActiveTrial;
                case ValidationResult.Expired:
                    return LicenseState.TrialExpired;
                case ValidationResult.InvalidKey:
                    return LicenseState.ErrorExpired;
                default:
                    return LicenseState.NotActivated;
            }
        }
        catch (Exception e)
        {
            Log.Error("Failed to read the license", e);
            return LicenseState.Error;
        }
    }

    public static DateTime GetTrialExpirationDate()
    {
        return GetInstance().GetLocalTrialEndDate();
    }

    public static int TrialDaysLeft()
    {
        return Math.Max(0, (int)Math.Ceiling((GetInstance().GetTrialEndDate() - DateTime.UtcNow).TotalDays));
    }

    public static bool GetTrialLicense(string email, string trialCode, out string errMsg)
    {
        return GetInstance().TryStartTrial(email, trialCode, out errMsg);
    }

    public static bool Activate(string email, string activateKey, out string errMsg)
    {
        return GetInstance().TryActivateKey(email, activateKey, out errMsg);
    }

    public static LicenseActivator GetLicenseActivation()
    {
        return new LicenseActivator(GetInstance());
    }
}
