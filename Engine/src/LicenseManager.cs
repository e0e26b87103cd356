/*
 * Manages the application's license and trial state by storing it in the LicenseSettings singleton
 * and checking or obtaining keys through the base provider and the activation web services.
 * Starting a trial asks the trial service for a key, stores the key with the start time and
 * e-mail, then re-checks the license through the singleton. Validation first tests the stored key
 * locally and, if that test fails, re-activates through the server. Releasing an activation tells
 * the server first and removes the local license only when the server reports success or that
 * nothing was activated.
 */
using System;
using TorbeRo.Box.Engine;

public class LicenseManager : LicenseProviderBase
{
    /// <summary>
    /// Written to the log where a key would go, so none of the logging calls here receive the key
    /// itself.
    /// </summary>
    private const string HiddenValue = "***";

    public override string GetSystemInfo()
    {
        return Localization.Messages.SystemInfo();
    }

    public override string GetProductId()
    {
        return ProductSettings.ProductID;
    }

    public override string GetAppVersion()
    {
        return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
    }

    public override string GetBuyPageUrl()
    {
        return ProductSettings.BuyPage;
    }

    public override string GetSupportEmail()
    {
        return ProductSettings.SupportEmail;
    }

    public override string GetTrialKey()
    {
        return LicenseSettings.Instance.TrialKey;
    }
    public override DateTime GetTrialStartDate()
    {
        return LicenseSettings.Instance.TrialStartDate;
    }

    public override string GetUserEmail()
    {
        return LicenseSettings.Instance.UserEmail;
    }

    /// <summary>
    /// Writes e-mail, activate key, license expiry and license key, then persists them with one
    /// Save call; renewExpireDate is accepted but not stored.
    /// </summary>
    protected override void SaveLicense(string email, string activateKey, DateTime? licenseExpireDate, string licenseKey, DateTime? renewExpireDate)
    {
        LicenseSettings.Instance.UserEmail = email;
        LicenseSettings.Instance.ActivateKey = activateKey;
        LicenseSettings.Instance.LicenseExpireDate = licenseExpireDate;
        LicenseSettings.Instance.LicenseKey = licenseKey;
        LicenseSettings.Instance.Save();
    }

    /// <summary>
    /// The trial length depends on when the trial started. A trial started after the fixed cutoff
    /// ends 15 days later, and one started at or before it ends 30 days later. For example, a start
    /// after the cutoff at 10:00 UTC ends at 10:00 UTC fifteen days on.
    /// </summary>
    public override DateTime GetTrialEndDate()
    {
        if (LicenseSettings.Instance.TrialStartDate > new DateTime(2010, 02, 01, 0, 0, 0, 0, DateTimeKind.Utc))
            return LicenseSettings.Instance.TrialStartDate.AddDays(15);
        return LicenseSettings.Instance.TrialStartDate.AddDays(30);
    }

    public override DateTime GetLocalTrialEndDate()
    {
        return GetTrialEndDate().ToLocalTime();
    }

    /// <summary>
    /// Returns false with errMsg set on any service error code or when the freshly stored key fails
    /// validation. Local settings are written before that validation, so a rejected key still
    /// leaves its trial data saved.
    /// </summary>
    public override bool TryStartTrial(string email, string trialCode, out string errMsg)
    {
        errMsg = null;
        int errCode;

        // Trimmed before it is sent and stored, so surrounding spaces never reach the service or
        // the settings.
        email = email.Trim();
        TorbeRo.Box.Engine.WebServices.TrialActivation ws = new TorbeRo.Box.Engine.WebServices.TrialActivation();
        DateTime nowUTC = DateTime.UtcNow;
        string trialKey = ws.GetTrialKey2(GetTrialLocalInfo(nowUTC), email, out errCode);
        if (errCode != (int)ActivationResult.Success)
        {
            Log.ErrorFormat(Localization.Messages.TrialKeyRequestFailed(), errCode);
            // The lowest bit of a failing code chooses the message. For example, 3 gives the
            // trial-already-used text and 2 gives the not-available text.
            if ((errCode & 1) == 1)
            {
                errMsg = string.Format(Localization.Messages.TrialAlreadyUsed(), GetSupportEmail());
            }
            else
            {
                errMsg = string.Format(Localization.Messages.TrialNotAvailable(), GetSupportEmail());
            }
            return false;
        }
        Log.InfoFormat(Localization.Messages.TrialKeyReceived(), HiddenValue, nowUTC);
        // The same nowUTC that went to the service becomes the trial start, so GetTrialEndDate
        // counts from the moment the key was requested.
        LicenseSettings.Instance.TrialStartDate = nowUTC;
        LicenseSettings.Instance.TrialKey = trialKey;
        LicenseSettings.Instance.UserEmail = email;
        LicenseSettings.Instance.Save();
        // Validation goes through the shared singleton instance rather than this object, so it
        // reads the settings just saved.
        ValidationResult recordedErrorCode = Singleton<LicenseManager>.CheckLicense();
        if (recordedErrorCode == ValidationResult.Valid)
            return true;
        errMsg = string.Format(Localization.Messages.TrialKeyValidationFailed(), GetSupportEmail());
        Log.ErrorFormat(Localization.Messages.TrialKeyInvalid(), HiddenValue, nowUTC, email);
        return false;
    }

    /// <summary>
    /// Never throws: any exception, including one that TryActivateKey rethrows, is logged, handed
    /// back through the out parameter and reported as false. An empty stored license key returns
    /// false without contacting the server.
    /// </summary>
    public bool TryValidate(out Exception exception)
    {
        exception = null;

        try
        {
            string licenseKey = LicenseSettings.Instance.LicenseKey;
            if (!String.IsNullOrEmpty(licenseKey))
            {
                string email = LicenseSettings.Instance.UserEmail;
                string activateKey = LicenseSettings.Instance.ActivateKey;
                if (IsValidKey(email, activateKey, licenseKey
                        , LicenseSettings.Instance.LicenseExpireDate, null))
                    return true;

                //  ключ не валидный возможно из-за ProductID -- попробуем запросить у сервера новый.    
                string errMsg;
                return TryActivateKey(email, activateKey, out errMsg);
            }
            return false;
        }
        catch (Exception e)
        {
            exception = e;
            Log.Error(Localization.Messages.LicenseValidationFailed(), e);
            return false;
        }
    }

    /// <summary>
    /// Sends the local info built from e-mail and activate key, plus the platform name, to the
    /// activation service. Every value the service returns goes to the base Activate method, which
    /// decides the result and sets errMsg. Failures are logged and then rethrown, so callers must
    /// catch them.
    /// </summary>
    public override bool TryActivateKey(string email, string activateKey, out string errMsg)
    {
        string licenseKey;
        DateTime renewExpireDate;
        DateTime? licenseExpireDate;
        int licenseType, restrictionValue1, restrictionValue2;

        licenseExpireDate = null;
        try
        {
            string localInfo = GetLocalInfo(email, activateKey);
            string userOs = LicenseProviderBase.GetPlatformName();

            TorbeRo.Box.Engine.WebServices.Activation2 ws = new TorbeRo.Box.Engine.WebServices.Activation2();
            string activationKey = ws.GetActivationExpiresKey(
                        localInfo,
                        userOs,
                        out licenseType,
                        out licenseKey,
                        out renewExpireDate,
                        out restrictionValue1,
                        out restrictionValue2,
                        out licenseExpireDate
                    );

            bool validActivation = Activate(email, activateKey,
                licenseType,
                activationKey,
                licenseKey,
                renewExpireDate,
                restrictionValue1,
                restrictionValue2,
                licenseExpireDate,
                out errMsg);
            return validActivation;
        }
        catch (Exception e)
        {
            Log.Error(Localization.Messages.LicenseServerCheckFailed(), e);
            throw;
        }
    }

    /// <summary>
    /// The fixed expiration date is checked first, against local time. After that date the result
    /// is false without looking at the stored license.
    /// </summary>
    public override bool IsValid()
    {
        if (DateTime.Now > GetExpirationDate())
            return false;

        Exception ex;
        return TryValidate(out ex);
    }

    /// <summary>
    /// Built with an unspecified DateTimeKind, so IsValid compares it with local time as is.
    /// </summary>
    public static DateTime GetExpirationDate()
    {
        return new DateTime((2015), (2), (15));
    }

    public override ActivationResult ReleaseActivation()
    {
        Log.ErrorFormat(Localization.Messages.ReleasingActivation(), LicenseSettings.Instance.UserEmail, HiddenValue);
        string loc_info = GetLocalInfo(LicenseSettings.Instance.UserEmail, LicenseSettings.Instance.ActivateKey);
        TorbeRo.Box.Engine.WebServices.Activation2 ws = new TorbeRo.Box.Engine.WebServices.Activation2();

        // The registered accounts' proxy settings are pushed into the shared configuration before
        // the web call, so the request uses them.
        TorbeRo.Box.Engine.ProductSettings.RegisteredAccounts.ProxySettings.Apply();

        int msgcode = ws.ReleaseActivationKey(
                    loc_info,
                    string.Format(Localization.Messages.ReleaseInfoFormat(), GetAppVersion())
                    );

        ActivationResult Result = (ActivationResult)msgcode;

        // Success and NotActivated both fall through to removing the local license. Any other code
        // returns early and keeps the local license.
        switch (Result)
        {
            case ActivationResult.Success:
                break;
            case ActivationResult.NotActivated:
                Log.WarnFormat(Localization.Messages.ActivationAlreadyReleased(), msgcode);
                break;
            default:
                Log.ErrorFormat(Localization.Messages.ReleaseActivationFailed(), msgcode);
                return Result;
        }
        LicenseSettings.RemoveLicense();
        return Result;
    }
}
