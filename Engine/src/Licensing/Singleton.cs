/// <summary>
/// The one licence provider of type <typeparamref name="T"/>.
/// </summary>
public class Singleton<T> where T : LicenseProviderBase, new()
{
    private static readonly object s_lock = new object();
    private static T s_instance;

    public static T GetInstance()
    {
        lock (s_lock)
        {
            if (s_instance == null)
                s_instance = new T();
            return s_instance;
        }
    }

    /// <summary>
    /// Checks the stored trial key: present, signed by the vendor for this computer, and within the trial period.
    /// </summary>
    public static ValidationResult CheckLicense()
    {
        T provider = GetInstance();
        if (string.IsNullOrEmpty(provider.GetTrialKey()))
            return ValidationResult.NoKey;
        if (!provider.IsValidTrialKey())
            return ValidationResult.InvalidKey;
        return System.DateTime.UtcNow > provider.GetTrialEndDate() ? ValidationResult.Expired : ValidationResult.Valid;
    }
}
