using TorbeRo.Box.Engine;

/// <summary>
/// The product's licence data, kept at ProductSettings.LicenseSettingsFullPath.
/// </summary>
public class LicenseSettings : LicenseSettingsStore
{
    private static readonly object s_lock = new object();
    private static LicenseSettings s_instance;

    public static LicenseSettings Instance
    {
        get
        {
            lock (s_lock)
            {
                if (s_instance == null)
                    s_instance = Load<LicenseSettings>(ProductSettings.LicenseSettingsFullPath);
                return s_instance;
            }
        }
    }

    /// <summary>
    /// Forgets the activated licence (after the vendor released it); the user and trial data stay.
    /// </summary>
    public static void RemoveLicense()
    {
        Instance.ActivateKey = null;
        Instance.LicenseKey = null;
        Instance.LicenseExpireDate = null;
        Instance.LicenseCreateDate = null;
        Instance.Save();
    }
}
