using System;

/// <summary>
/// The product's licence as the tray app sees it (LicenseChecker&lt;LicenseInfo&gt;): LicenseManager with the
/// name the tray and About use for the beta deadline.
/// </summary>
public class LicenseInfo : LicenseManager
{
    public static DateTime GetBetaDeadline()
    {
        return GetExpirationDate();
    }
}
