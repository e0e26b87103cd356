/*
 * Starts the tray application: it sets up logging and the proxy, allows one instance per product
 * and Windows user, turns on certificate watching, then runs the tray context's message loop. Main
 * returns 0 after the loop ends, and 1 when another instance holds the lock, the context's Tag
 * holds a set value, or startup throws.
 */
using System;
using System.Windows.Forms;
using TorbeRo.Box.TrayApp.Properties;
using Resources;

static class Program
{
    private const int ErrorExitCode = 1;
    private const int SuccessExitCode = 0;

    /// <summary>
    /// O ponto de entrada principal para o aplicativo.
    /// </summary>
    [STAThread]
    static int Main()
    {
        // Registered first so that failures anywhere after this point are logged.
        AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);

        try
        {   
            Diagnostics.SetMaxFileSize(200);
            Diagnostics.SetLogPath(TorbeRo.Box.Engine.ProductSettings.Instance.LoggingOptions.Path);
            Diagnostics.SetLogLevel(TorbeRo.Box.Engine.ProductSettings.Instance.LoggingOptions.LoggingLevel);

            Log.InfoFormat(StringTable.GetString87(), TorbeRo.Box.Engine.ProductSettings.ProductName, TorbeRo.Box.Engine.ProductSettings.Version);
            TorbeRo.Box.Engine.ProductSettings.RegisteredAccounts.ProxySettings.Apply();

            // The lock name joins the product ID and user name with an underscore, so each user
            // gets one instance.
            string id = TorbeRo.Box.Engine.ProductSettings.ProductID + StringTable.GetString88() + Environment.UserName;
            bool alreadyRunning;
            // The using block keeps the lock held while the message loop runs and releases it on
            // every return path.
            using (var instanceLock = SingleInstanceLock.Acquire(id, out alreadyRunning))
            {
                if (alreadyRunning)
                {
                    Log.Error(StringTable.GetString89());
                    return ErrorExitCode;
                }

                CertificateWatcher.GetInstance().SetEnabled(true);

                CertificateWatcher.IgnoreListLoader = () => TorbeRo.Base.Options.Certificates.SslIgnoreListInOptions.Load(TorbeRo.Box.Engine.ProductSettings.CertificateExceptionsFullPath);
                // Both calls must come before the first window is created, which is why they
                // precede the context.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(OnThreadException);

                var context = new TrayApplicationContext();
                // A context whose Tag equals this value exits with the error code without running
                // the loop.
                if (!String.IsNullOrEmpty(context.Tag as String) && context.Tag as string == StringTable.GetString90())
                {
                    return ErrorExitCode;
                }

                Application.Run(context);
                Application.ThreadException -= new System.Threading.ThreadExceptionEventHandler(OnThreadException);
                return SuccessExitCode;
            }
        }
        catch (Exception ex)
        {
            // Logging is itself guarded, so a failure while logging can't escape Main.
            try
            {
                Log.Error(StringTable.GetString91(), ex);
            }
            catch
            {
            }
            return ErrorExitCode;
        }
    }

    private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        try
        {
            // ExceptionObject need not be an Exception, so other thrown objects are logged through
            // their string form.
            if (e.ExceptionObject is Exception)
                Log.Error(StringTable.GetString92(), (Exception)e.ExceptionObject);
            else
                Log.Error(StringTable.GetString93() + e.ExceptionObject);
        }
        catch
        {
        }
    }

    private static void OnThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
    {
        Log.Error(StringTable.GetString94(), e.Exception);
    }
}
