using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Localization;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp.Dialogs;
using TorbeRo.Shared.Dialogs;
using Xunit;
using Res = TorbeRo.Box.TrayApp.Properties.Resources;

namespace TorbeRo.Tests
{
    /// <summary>
    /// Driving the dialogs as a user does: fields by name, clicks, and the modal windows they open answered by a timer.
    /// </summary>
    internal static class Ui
    {
        public static T Get<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        public static void Click(LinkLabel link)
        {
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links.Count > 0 ? link.Links[0] : null) });
        }

        /// <summary>
        /// Runs <paramref name="act"/> and pumps messages until <paramref name="done"/> holds. Every window that opens
        /// meanwhile is closed: a message box is recorded by its text, another form by its type name after
        /// <paramref name="inspect"/> has seen it.
        /// </summary>
        public static List<string> Run(Action act, Func<List<string>, bool> done, Action<Form> inspect = null)
        {
            var seen = new List<string>();
            var open = Application.OpenForms.Cast<Form>().ToList();
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => !open.Contains(f) && f.Visible).ToList())
                    {
                        if (form.GetType().Name == "MessageBoxForm")
                            seen.Add(Get<string>(form, "msgbox_text"));
                        else
                        {
                            seen.Add(form.GetType().Name);
                            inspect?.Invoke(form);
                        }
                        form.Close();
                    }
                };
                timer.Start();
                act();
                for (DateTime until = DateTime.Now.AddSeconds(30); !done(seen) && DateTime.Now < until; Thread.Sleep(20))
                    Application.DoEvents();
            }
            Assert.True(done(seen), "Seen: " + string.Join(" / ", seen));
            return seen;
        }

        /// <summary>
        /// The log as written so far: what the tray app's links tried to open is logged when this machine cannot open it.
        /// </summary>
        public static bool LogShows(string text)
        {
            for (DateTime until = DateTime.Now.AddSeconds(10); DateTime.Now < until; Thread.Sleep(50))
            {
                Diagnostics.FlushLog(TorbeRo.Base.LoggingLevel.NoLog);
                string log = Diagnostics.GetLogFilePath();
                if (File.Exists(log) && Read(log).Contains(text))
                    return true;
            }
            return false;
        }

        public static string Read(string path)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return new StreamReader(stream).ReadToEnd();
        }
    }

    public class LicenceDialogTests
    {
        private const string Email = "user@example.com";

        [Fact]
        public void UnregisteredFormShowsTheStandInsRefusalsAndOpensItsLinks()
        {
            LicensingTests.WithStandIn(reports =>
            {
                Diagnostics.SetLogPath(Path.Combine(ProductSettings.LocalUserSettingsFolder, "Logs"));
                using (var form = new UnregisteredForm())
                {
                    form.Show();
                    Application.DoEvents();
                    var trial = Ui.Get<Button>(form, "btnTrial");
                    var activate = Ui.Get<Button>(form, "btnActivate");
                    var block = Ui.Get<Control>(form, "blockControl");
                    Assert.Equal(Res.strStartTrial, trial.Text);
                    Assert.False(activate.Enabled);

                    Ui.Get<TextBox>(form, "txtUserEmail").Text = "not an address";
                    Assert.Equal(new[] { Res.strEnterValidEmailAddress }, Ui.Run(trial.PerformClick, seen => seen.Count == 1));

                    Ui.Get<TextBox>(form, "txtUserEmail").Text = Email;
                    Assert.Equal(new[] { string.Format(Messages.TrialNotAvailable(), ProductSettings.SupportEmail) },
                        Ui.Run(trial.PerformClick, seen => seen.Count == 1 && !block.Visible));
                    Assert.Equal(Res.strStartTrial, trial.Text);
                    Assert.Equal(Email, LicenseSettings.Instance.UserEmail);
                    Assert.Null(LicenseSettings.Instance.TrialKey);
                    Assert.Equal(LicenseState.NotActivated, LicenseChecker<LicenseInfo>.GetLicenseStatus());

                    Ui.Get<TextBox>(form, "txtLicenseKey").Text = "KEY-1";
                    Assert.True(activate.Enabled);
                    string refusal = Ui.Run(activate.PerformClick, seen => seen.Count == 1 && !block.Visible).Single();
                    Assert.Contains(ProductSettings.SupportEmail, refusal);
                    Assert.Equal(Res.strActivate, activate.Text);
                    Assert.Null(LicenseSettings.Instance.LicenseKey);
                    Assert.False(LicenseChecker<LicenseInfo>.IsRegistered());
                    Assert.True(form.Visible);

                    Assert.Equal(new[] { "ProxySettingsDialog" }, Ui.Run(() => Ui.Click(Ui.Get<LinkLabel>(form, "lnkProxySetting")), seen => seen.Count == 1));
                    Assert.Equal(new[] { "Diagnostic" }, Ui.Run(() => Ui.Click(Ui.Get<LinkLabel>(form, "lnkReportIssue")), seen => seen.Count == 1));
                    string offlineEmail = null;
                    Ui.Run(() => Ui.Click(Ui.Get<LinkLabel>(form, "lnkOfflineActivation")), seen => seen.Count == 1,
                        dialog => offlineEmail = Ui.Get<TextBox>(dialog, "txtEmail").Text);
                    Assert.Equal(Email, offlineEmail);

                    Ui.Get<Button>(form, "btnBuy").PerformClick();
                    Assert.True(Ui.LogShows(ProductSettings.BuyPage));
                }
            });
        }

        [Fact]
        public void OfflineActivationGivesTheServiceKeyAndRefusesAKeyNotFromTheVendor()
        {
            using (new TestProfile())
            {
                OfflineActivation.Logger = Log.GetLogger();
                OfflineActivation.LicenseActivation = LicenseChecker<LicenseInfo>.GetLicenseActivation();
                OfflineActivation.LicenseSettings = LicenseSettings.Instance;
                using (var dialog = new OfflineActivation { BaseName = "TorbeRo.Box.TrayApp.Shared.Dialogs.OfflineActivationResources", Email = Email, LicenseKey = "KEY-1" })
                {
                    dialog.Show();
                    Application.DoEvents();
                    Assert.Contains(ProductSettings.SupportEmail, Ui.Get<LinkLabel>(dialog, "lnkSupportEmail").Text);
                    Ui.Get<Button>(dialog, "btnGenerateServiceKey").PerformClick();
                    string serviceKey = Ui.Get<TextBox>(dialog, "txtServiceKey").Text;
                    Assert.Equal(OfflineActivation.LicenseActivation.GenerateServiceKey(Email, "KEY-1"), serviceKey);
                    Assert.Equal(new[] { Email, "KEY-1" }, new[] { LicenseSettings.Instance.UserEmail, LicenseSettings.Instance.ActivateKey });
                    Assert.True(Ui.Get<Button>(dialog, "btnCopyToClipboard").Enabled);

                    Ui.Get<TabControl>(dialog, "tabControl").SelectedIndex = 1;
                    var activate = Ui.Get<Button>(dialog, "btnActivate");
                    Ui.Get<TextBox>(dialog, "txtActivationKey").Text = serviceKey;
                    Ui.Get<TextBox>(dialog, "txtExpireDate").Text = "2099-13-45";
                    Assert.Contains("2099-13-45", Ui.Run(activate.PerformClick, seen => seen.Count == 1).Single());
                    Ui.Get<TextBox>(dialog, "txtExpireDate").Text = "2099-12-31";
                    string refusal = Ui.Run(activate.PerformClick, seen => seen.Count == 1).Single();
                    Assert.Contains(ProductSettings.SupportEmail, refusal);
                    Assert.Equal(DialogResult.None, dialog.DialogResult);
                    Assert.Null(LicenseSettings.Instance.LicenseKey);
                    Assert.False(LicenseChecker<LicenseInfo>.IsRegistered());
                }
            }
        }

        [Fact]
        public void AboutShowsVersionAndUnlicensedState()
        {
            using (new TestProfile())
            {
                Diagnostics.SetLogPath(Path.Combine(ProductSettings.LocalUserSettingsFolder, "Logs"));
                using (var about = new About())
                {
                    about.Show();
                    Application.DoEvents();
                    Assert.Contains(typeof(About).Assembly.GetName().Version.ToString(), Ui.Get<Label>(about, "lblVersion").Text);
                    Assert.Contains(LicenseInfo.GetBetaDeadline().ToShortDateString(), Ui.Get<Label>(about, "lblExpirationDate").Text);
                    Assert.True(Ui.Get<LinkLabel>(about, "linkBuyProduct").Visible);
                    Assert.False(Ui.Get<TextBox>(about, "textLicense").Visible);
                    Assert.Equal(ProductSettings.WebSite, Ui.Get<LinkLabel>(about, "lnkWebsite").Text);
                    Ui.Click(Ui.Get<LinkLabel>(about, "lnkWebsite"));
                    Assert.True(Ui.LogShows(ProductSettings.WebSite));
                }
            }
        }
    }
}
