/*
 * Static entry point that forwards validation to the shared LicenseManager singleton, plus a check
 * that sorts activation results into success or failure.
 */
using System;

public class LicenseValidator : Singleton<LicenseManager>
{
    public static bool TryValidate(out Exception exception)
    {
        // The singleton instance is cast back to LicenseManager because TryValidate is declared
        // there and not on the base provider.
        return ((LicenseManager)Singleton<LicenseManager>.GetInstance()).TryValidate(out exception);
    }

    /// <summary>
    /// Only Success and TrialSuccess count as successful; every other value returns false.
    /// </summary>
    public bool IsSuccessfulResult(ActivationResult val)
    {
        if (val == ActivationResult.Success
            || val == ActivationResult.TrialSuccess)
            return true;
        return false;
    }
}
