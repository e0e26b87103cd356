/*
 * Tests the sync, logging and proxy options pages and the proxy settings dialog by setting their
 * controls, which are looked up by field name through UiScript, and checking the page's IsChanged,
 * IsValid, ErrorMessage and Changed event. Each test ends by applying the changes and calling
 * TestProfile.Reset, so the values it then checks are read back from the temporary profile's
 * files. ProductSettings, the Diagnostics log settings and WebRequest.DefaultWebProxy are shared
 * across tests, so each test restores whatever it changes in a finally block.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using TorbeRo.Base;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp.Controls.Options;
using TorbeRo.Box.TrayApp.Dialogs;
using Xunit;
using UiText = TorbeRo.Box.TrayApp.Properties.Resources;

namespace TorbeRo.Tests
{
    /// <summary>
    /// The tests in this class share static settings, so they depend on the assembly-wide setting
    /// that turns off parallel test runs.
    /// </summary>
    public class OptionsPagesTests
    {
        [Fact]
        public void SyncPageRaisesChangedForEachEditAndSavesPeriodAndRecycleBin()
        {
            // The profile is created before the page, so the page loads its values from a fresh
            // profile, and it is disposed after the page.
            using (new TestProfile())
            using (var page = new SyncOptions())
            using (UiScript.Host(page))
            {
                // Counts Changed events, so the test can check that each edit raises exactly one.
                int changed = 0;
                page.Changed += (s, e) => changed++;
                Assert.False(page.IsChanged);
                UiScript.Field<CheckBox>(page, "chkRemoveToRecycleBin").Checked = false;
                Assert.True(page.IsChanged);
                UiScript.Field<ComboBox>(page, "cmbPeriod").Text = "120";
                // One event for the check box and one for the combo box text gives 2.
                Assert.Equal(2, changed);

                // Reset clears the cached settings, so 120 and YesNo.no can only come from what
                // Save wrote.
                Assert.True(page.Apply());
                ProductSettings.Save();
                TestProfile.Reset();
                Assert.Equal(120, ProductSettings.Instance.CommonOptions.SyncPeriod);
                Assert.Equal(YesNo.no, ProductSettings.Instance.CommonOptions.DeleteToTrash);
            }
        }

        [Fact]
        public void LoggingPageRaisesChangedAppliesAtOnceAndSaves()
        {
            // The profile's Root gives the new log folder a place that Dispose deletes later.
            using (var profile = new TestProfile())
            using (var page = new TorbeRo.Box.TrayApp.Controls.Options.LoggingOptions())
            using (UiScript.Host(page))
            {
                try
                {
                    string folder = Path.Combine(profile.Root, "newlogs");
                    var path = UiScript.Field<TextBox>(page, "txtPath");
                    path.Text = folder;
                    Assert.True(page.IsChanged);
                    var levels = UiScript.Field<ComboBox>(page, "cbxLogLevel");
                    // At level index 0 the path box is disabled, and the page stays valid.
                    levels.SelectedIndex = 0;
                    Assert.False(path.Enabled);
                    Assert.True(page.IsValid);
                    // Index 2 enables the path again, so a blank path fails validation, and it is
                    // the level later read back as LoggingLevel.Info.
                    levels.SelectedIndex = 2;
                    path.Text = " ";
                    Assert.False(page.IsValid);
                    Assert.Equal(UiText.strLogFileIsNotSpecified, page.ErrorMessage);
                    path.Text = folder;

                    Assert.True(page.Apply());
                    // The test never calls ProductSettings.Save here, so finding this line in a
                    // log file inside the new folder shows that Apply saved the settings and moved
                    // the log file at once.
                    Assert.Contains("Save product settings", File.ReadAllText(Diagnostics.GetLogFilePath()));
                    Assert.StartsWith(folder, Diagnostics.GetLogFilePath());
                    TestProfile.Reset();
                    Assert.Equal(LoggingLevel.Info, ProductSettings.Instance.LoggingOptions.LoggingLevel);
                    Assert.Equal(folder, ProductSettings.Instance.LoggingOptions.Path);
                }
                finally
                {
                    // Diagnostics is static, so the level and path are put back for later tests.
                    Diagnostics.SetLogLevel(LoggingLevel.Warning);
                    Diagnostics.SetLogPath(null);
                }
            }
        }

        [Fact]
        public void ProxyPageRefusesMissingOrBadValuesThenAppliesAndSaves()
        {
            // The default proxy is process-wide, so it is saved here and restored in finally.
            IWebProxy original = WebRequest.DefaultWebProxy;
            using (new TestProfile())
            using (var page = new ProxyOptions())
            using (UiScript.Host(page))
            {
                try
                {
                    Func<string, TextBox> text = name => UiScript.Field<TextBox>(page, name);
                    Assert.True(page.IsValid);
                    UiScript.Field<RadioButton>(page, "rbManual").Checked = true;
                    Assert.True(page.IsChanged);
                    // Validation reports one error at a time, in this order: address, missing
                    // port, badly formed port, then user once authentication is on.
                    text("txtAddress").Text = "";
                    Assert.False(page.IsValid);
                    Assert.Equal(UiText.strProxyAddressIsNotSpecified, page.ErrorMessage);
                    text("txtAddress").Text = "proxy.local";
                    text("txtPort").Text = "";
                    Assert.False(page.IsValid);
                    Assert.Equal(UiText.strProxyPortIsNotSpecified, page.ErrorMessage);
                    text("txtPort").Text = "31x8";
                    Assert.False(page.IsValid);
                    Assert.Equal(UiText.strProxyPortHasInvalidFormat, page.ErrorMessage);
                    text("txtPort").Text = "3128";
                    UiScript.Field<CheckBox>(page, "chkUseAuthentication").Checked = true;
                    Assert.False(page.IsValid);
                    Assert.Equal(UiText.strUserIsNotSpecified, page.ErrorMessage);
                    text("txtUser").Text = "bob";
                    text("txtPassword").Text = "proxy-pass";
                    text("txtDomain").Text = "corp";
                    Assert.True(page.IsValid);

                    Assert.True(page.Apply());
                    var proxy = (WebProxy)WebRequest.DefaultWebProxy;
                    Assert.Equal(new Uri("http://proxy.local:3128/"), proxy.Address);
                    Assert.Equal("bob", ((NetworkCredential)proxy.Credentials).UserName);
                    TestProfile.Reset();
                    var saved = ProductSettings.RegisteredAccounts.ProxySettings;
                    // Comparing arrays checks all eight saved fields in one assert, and choosing
                    // manual makes UseDefault false.
                    Assert.Equal(new object[] { true, false, "proxy.local", 3128, true, "bob", "proxy-pass", "corp" },
                        new object[] { saved.UseProxy, saved.UseDefault, saved.Address, saved.Port, saved.UseAuthentication, saved.User, saved.Password, saved.Domain });
                }
                finally
                {
                    WebRequest.DefaultWebProxy = original;
                }
            }
        }

        [Fact]
        public void ProxySettingsDialogStaysOpenOnAnInvalidPortAndOkAppliesAndSaves()
        {
            IWebProxy original = WebRequest.DefaultWebProxy;
            using (new TestProfile())
            using (var dialog = new ProxySettingsDialog())
            {
                try
                {
                    // Fills in a manual proxy with the given port and presses OK.
                    Action<ProxySettingsDialog, string> submit = (d, port) =>
                    {
                        var page = UiScript.Field<ProxyOptions>(d, "proxyOptions");
                        UiScript.Field<RadioButton>(page, "rbManual").Checked = true;
                        UiScript.Field<TextBox>(page, "txtAddress").Text = "10.1.2.3";
                        UiScript.Field<TextBox>(page, "txtPort").Text = port;
                        UiScript.Field<Button>(d, "btnOK").PerformClick();
                    };
                    // Port 0 is submitted first and a message box is expected and closed, and then
                    // the same dialog takes 8080. Done shows that every step ran before ShowDialog
                    // returned OK.
                    using (var script = new UiScript().On<ProxySettingsDialog>(d => submit(d, "0"))
                        .CloseMessageBox().On<ProxySettingsDialog>(d => submit(d, "8080")))
                    {
                        Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                        Assert.True(script.Done);
                    }
                    // Only the second submission, with port 8080, reaches the proxy and the saved
                    // settings.
                    Assert.Equal(new Uri("http://10.1.2.3:8080/"), ((WebProxy)WebRequest.DefaultWebProxy).Address);
                    TestProfile.Reset();
                    Assert.Equal("10.1.2.3", ProductSettings.RegisteredAccounts.ProxySettings.Address);
                    Assert.Equal(8080, ProductSettings.RegisteredAccounts.ProxySettings.Port);
                }
                finally
                {
                    WebRequest.DefaultWebProxy = original;
                }
            }
        }
    }
}
