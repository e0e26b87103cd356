using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using TorbeRo.Base;
using TorbeRo.Box.TrayApp.Dialogs;
using TorbeRo.Box.TrayApp.Utils;
using TorbeRo.Client.Options;
using Xunit;

namespace TorbeRo.Tests
{
    public class ImportSettingsTests
    {
        private const string Export = @"<ExportProfile><Data>
  <GeneralOptions><UseMasterPassword>{0}</UseMasterPassword><HashCode>{1}</HashCode></GeneralOptions>
  <SettingsCollection xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
    <Settings xsi:type=""FtpSettings""><Name>Ftp</Name><ID>1</ID><AWSKey /></Settings>
    <Settings xsi:type=""S3Settings""><Name>Work</Name><ID>2</ID><AWSKey>AKIDWORK</AWSKey><UseSSL>false</UseSSL><AWSSecret>{2}</AWSSecret></Settings>
  </SettingsCollection>
</Data></ExportProfile>";

        [Fact]
        public void ExportFileImportsWithTheRightMasterPasswordAndIsRefusedWithAWrongOne()
        {
            using (var profile = new TestProfile())
            using (var dialog = new ImportSettings())
            {
                string file = Path.Combine(profile.Root, "profile.cb_cfg");
                File.WriteAllText(file, string.Format(Export, "true", PasswordCipher.Encrypt("check", "master-1"),
                    PasswordCipher.Encrypt(Settings.Encrypt("s3cr3t"), "master-1")));
                dialog.CloudType = CloudType.AmazonS3;

                string other = Path.Combine(profile.Root, "other.cb_cfg");
                File.Copy(file, other);
                Action<ImportSettings> pickAccountAndOk = d =>
                {
                    foreach (string path in new[] { other, file })
                    {
                        UiScript.Field<TextBox>(d, "txtImportFile").Text = path;
                        Assert.False(UiScript.Field<Button>(d, "btnOK").Enabled);
                        typeof(ImportSettings).GetMethod("cbxSelectAccount_DropDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(d, new object[] { d, EventArgs.Empty });
                        var accounts = UiScript.Field<ComboBox>(d, "cbxSelectAccount");
                        Assert.Equal(new[] { "Work" }, new[] { accounts.Items[0].ToString() });
                        accounts.SelectedIndex = 0;
                    }
                    UiScript.Field<Button>(d, "btnOK").PerformClick();
                };
                using (var script = new UiScript()
                    .On(pickAccountAndOk)
                    .On<MasterPassword>(m => { UiScript.Field<TextBox>(m, "txtMasterPassword").Text = "wrong"; UiScript.Field<Button>(m, "btnOK").PerformClick(); })
                    .CloseMessageBox()
                    .On<MasterPassword>(m => UiScript.Field<Button>(m, "btnCancel").PerformClick())
                    .On<ImportSettings>(d => { Assert.Null(d.ImportedSettings); UiScript.Field<Button>(d, "btnOK").PerformClick(); })
                    .On<MasterPassword>(m => { UiScript.Field<TextBox>(m, "txtMasterPassword").Text = "master-1"; UiScript.Field<Button>(m, "btnOK").PerformClick(); }))
                {
                    Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                    Assert.True(script.Done);
                }
                var imported = (S3Settings)dialog.ImportedSettings;
                Assert.Equal(new object[] { "Work", "AKIDWORK", "s3cr3t", false }, new object[] { imported.Name, imported.AWSKey, imported.AWSSecret, imported.UseSSL });

                var doc = new XmlDocument();
                doc.LoadXml(string.Format(Export, "false", "", Settings.Encrypt("plain-secret")));
                var node = doc.SelectNodes("//Settings")[1];
                Assert.Equal("plain-secret", ((S3Settings)CloudStorageHelper.StoragesResources[CloudType.AmazonS3].ImportAccountSettings(node, "")).AWSSecret);
            }
        }
    }
}
