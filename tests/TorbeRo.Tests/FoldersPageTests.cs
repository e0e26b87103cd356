/*
 * Covers the Folders options page and the dialogs it opens for sync pairs. The tests add a pair
 * while creating a new account, edit it (a missing local folder is refused), then disable and
 * remove it. They also check that closing the dialog while cloud folders are still loading adds no
 * pair. Other tests cover browsing buckets down to a given path and importing sync folders from
 * another explorer's settings files behind a master password. Each UiScript lists dialog handlers
 * in the order the dialogs are expected, and script.Done confirms they all ran. Account and pair
 * settings live in the TestProfile and are reloaded from disk for assertions.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp.Controls;
using TorbeRo.Box.TrayApp.Controls.Options;
using TorbeRo.Box.TrayApp.Controls.Options.Accounts;
using TorbeRo.Box.TrayApp.Dialogs;
using TorbeRo.Client;
using TorbeRo.Client.Options;
using Xunit;

namespace TorbeRo.Tests
{
    public class FoldersPageTests
    {
        /// <summary>
        /// Reloads the saved product settings and skips the "orphan" pair; returns null once the
        /// pair is removed and throws if more than one other pair exists.
        /// </summary>
        private static PairSettings SavedPair()
        {
            return ProductSettings.Load(ProductSettings.ProductSettingsFullPath).PairSettings.SingleOrDefault(p => p.Name != "orphan");
        }

        [Fact]
        public void FoldersPageAddsAPairOnANewAccountThenEditsDisablesAndRemovesIt()
        {
            using (var moto = new MotoServer())
            using (var profile = new TestProfile())
            {
                moto.CreateBucket("box");
                moto.CreateBucket("other");
                // An existing account ("other"), so the account combo lists it after "Create new
                // account...".
                ProductSettings.RegisteredAccounts.CBSettingsCollection.Add(new SolleToAccountSettings { Settings = moto.Account(), BucketName = "other" });
                // A pair whose AccountID matches no registered account; the grid later shows only
                // the new pair's row.
                ProductSettings.Instance.PairSettings.Add(new PairSettings { Name = "orphan", AccountID = Guid.NewGuid() });
                string photos = Directory.CreateDirectory(Path.Combine(profile.Root, "Photos")).FullName;
                string pictures = Directory.CreateDirectory(Path.Combine(profile.Root, "Pictures")).FullName;
                using (var page = new Folders())
                using (UiScript.Host(page))
                {
                    Func<string, Button> button = name => UiScript.Field<Button>(page, name);
                    var grid = UiScript.Field<DataGridView>(page, "dataGridView");
                    // Pumps until the dialog's loadSyncWorker has finished loading cloud folders,
                    // so the next change does not race with it.
                    Action<PairSettingsDialog> waitForCloudFolders = d =>
                        AccountPageTests.Pump(() => !UiScript.Field<System.ComponentModel.BackgroundWorker>(UiScript.Field<PairOptions>(d, "pairOptions"), "loadSyncWorker").IsBusy);
                    using (var script = new UiScript()
                        .On<PairSettingsDialog>(d =>
                        {
                            var options = UiScript.Field<PairOptions>(d, "pairOptions");
                            var accounts = UiScript.Field<SelectAccountComboBox>(options, "cmbAccounts");
                            Assert.Equal(new[] { "Create new account...", "moto" }, accounts.Items.Cast<object>().Select(i => i.ToString()));
                            waitForCloudFolders(d);
                            // Index 0 is "Create new account...", which opens AddStorageAccount
                            // (second handler); after it closes, the new account "second" is
                            // selected.
                            accounts.SelectedIndex = 0;
                            waitForCloudFolders(d);
                            Assert.Equal("second", accounts.Text);
                            UiScript.Field<TextBox>(options, "txtNewCloudFolder").Text = "Photos";
                            UiScript.Field<TextBox>(options, "txtLocalFolder").Text = photos;
                            UiScript.Field<Button>(d, "btnOK").PerformClick();
                        })
                        .On<AddStorageAccount>(d =>
                        {
                            // Creates the account "second" on bucket "box" through the account
                            // options control.
                            AccountPageTests.FillAccount((S3Options)UiScript.Field<BaseAccountOptions>(d, "m_accountOptionsControl"), moto, "second", "box");
                            UiScript.Field<Button>(d, "btnOK").PerformClick();
                        }))
                    {
                        button("btnAdd").PerformClick();
                        Assert.True(script.Done);
                    }
                    // Index 1 is the account just created; index 0 is "other".
                    SolleToAccountSettings second = Accounts.Load(ProductSettings.AccountsSettingsFullPath).CBSettingsCollection[1];
                    PairSettings pair = SavedPair();
                    // The pair takes its name from the new cloud folder, is active, and points at
                    // the new account's ID.
                    Assert.Equal(new object[] { "second", "box", "Photos", photos, true, new Guid(second.Settings.ID) },
                        new object[] { second.Settings.Name, second.BucketName, pair.Name, pair.LocalFolder, pair.Active, pair.AccountID });
                    StorageClient client = StoreFactory.CreateStore(second.Settings);
                    // Adding the pair created both a folder and a file object in the bucket, at
                    // paths built from pair.CloudFolder.
                    Assert.True(client.GetFolder("box/" + Localization.Messages.t() + "/" + pair.CloudFolder, false).Exists());
                    Assert.True(client.GetFile("box/" + Localization.Messages.t() + Localization.Messages.W() + pair.CloudFolder, false).Exists());
                    Assert.Equal(1, grid.Rows.Count);
                    Assert.Contains("second", grid.Rows[0].Cells["clmPath"].Value.ToString());

                    grid.Rows[0].Selected = true;
                    Action<PairSettingsDialog, string> submit = (d, local) =>
                    {
                        UiScript.Field<TextBox>(UiScript.Field<PairOptions>(d, "pairOptions"), "txtLocalFolder").Text = local;
                        UiScript.Field<Button>(d, "btnOK").PerformClick();
                    };
                    // Editing first submits a folder that does not exist, which brings up a
                    // message box. After that box is closed, the dialog is handled again and gets
                    // an existing folder.
                    using (var script = new UiScript().On<PairSettingsDialog>(d => submit(d, Path.Combine(profile.Root, "Missing")))
                        .CloseMessageBox().On<PairSettingsDialog>(d => submit(d, pictures)))
                    {
                        button("btnEdit").PerformClick();
                        Assert.True(script.Done);
                    }
                    Assert.Equal(pictures, SavedPair().LocalFolder);

                    button("btnDisable").PerformClick();
                    // Disabling is written to disk at once and turns Enable on.
                    Assert.False(SavedPair().Active);
                    Assert.True(button("btnEnable").Enabled);

                    button("btnRemove").PerformClick();
                    Assert.Null(SavedPair());
                    Assert.Equal(0, grid.Rows.Count);
                    // With the grid empty, Explore, Enable and Disable are all off.
                    Assert.Equal(new[] { false, false, false }, new[] { "btnExplore", "btnEnable", "btnDisable" }.Select(n => button(n).Enabled));
                }
            }
        }
        [Fact]
        public void ClosingTheWaitForTheCloudFoldersAddsNoPair()
        {
            // Receives the requests that the holding server keeps open without answering.
            var held = new BlockingCollection<HttpListenerContext>();
            string url;
            using (var profile = new TestProfile())
            using (HttpListener server = AccountPageTests.HoldingServer(2, held, out url))
            using (var dialog = new PairSettingsDialog())
            {
                // An account on the holding server without SSL, so the dialog's cloud-folder
                // loading hangs on its requests.
                ProductSettings.RegisteredAccounts.CBSettingsCollection.Add(new SolleToAccountSettings
                    { Settings = new S3Settings { Name = "slow", AWSKey = "key", AWSSecret = "secret", ServicePoint = url, UseSSL = false }, BucketName = "box" });
                string photos = Directory.CreateDirectory(Path.Combine(profile.Root, "Photos")).FullName;
                var options = UiScript.Field<PairOptions>(dialog, "pairOptions");
                using (var script = new UiScript().On<PairSettingsDialog>(d =>
                {
                    // Both held requests arriving shows that loading is in progress when OK is
                    // clicked and the dialog is closed.
                    AccountPageTests.Pump(() => held.Count == 2);
                    UiScript.Field<TextBox>(options, "txtNewCloudFolder").Text = "Photos";
                    UiScript.Field<TextBox>(options, "txtLocalFolder").Text = photos;
                    UiScript.Field<Button>(d, "btnOK").PerformClick();
                    d.Close();
                }).On<ErrorForm>(f => f.Close()))
                {
                    dialog.ShowDialog();
                    Assert.True(script.Done);
                }
                // No pair may be saved when the wait is cut short.
                Assert.Empty(ProductSettings.Instance.PairSettings);
                // Aborting the held requests lets the worker fail and finish; the test waits for
                // it before disposing the dialog.
                foreach (HttpListenerContext request in held)
                    request.Response.Abort();
                AccountPageTests.Pump(() => !UiScript.Field<System.ComponentModel.BackgroundWorker>(options, "loadSyncWorker").IsBusy);
            }
        }

        [Fact]
        public void BrowseFolderListsTheBucketsAndOpensTheFoldersDownToTheGivenPath()
        {
            using (var moto = new MotoServer())
            using (new TestProfile())
            using (var dialog = new BrowseFolder())
            {
                moto.CreateBucket("box");
                moto.CreateBucket("other");
                StorageClient client = StoreFactory.CreateStore(moto.Account());
                client.GetFolder("box/photos", true).CreateFolder("2020");
                client.GetFolder("box", true).CreateFolder("docs");
                // The dialog should open the tree down to this path and select it; the pump below
                // waits for that selection.
                dialog.SetCloudInstance(client, "box/photos/2020");
                dialog.Show();
                AccountPageTests.Pump(() => dialog.SelectedFolder != null);
                Assert.Equal("box/photos/2020", dialog.SelectedFolder.Path);
                Assert.True(UiScript.Field<Button>(dialog, "btnOK").Enabled);
                var tree = (TreeView)UiScript.Field<TorbeRo.Shared.Controls.BrowserTree>(dialog, "browserTree").Controls[0];
                Func<TreeNodeCollection, string> names = nodes => string.Join(",", nodes.Cast<TreeNode>().Select(n => n.Text));
                // The top level lists both buckets. Under box, docs comes before photos, so photos
                // (index 1) holds 2020.
                Assert.Equal(new[] { "box,other", "docs,photos", "2020" }, new[] { names(tree.Nodes), names(tree.Nodes[0].Nodes), names(tree.Nodes[0].Nodes[1].Nodes) });

                // Escape goes through the protected ProcessDialogKey, as a key press would, and
                // must set Cancel.
                typeof(Form).GetMethod("ProcessDialogKey", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(dialog, new object[] { Keys.Escape });
                Assert.Equal(DialogResult.Cancel, dialog.DialogResult);
            }
        }
        [Fact]
        public void ImportOfSyncFoldersAddsTheCheckedFoldersAsPairsWithTheirImportedAccount()
        {
            using (var profile = new TestProfile())
            {
                string dir = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TordaFen S3 Explorer PRO")).FullName;
                // Master password is on. HashCode holds a check value encrypted with "master-1".
                // The secret is first encrypted by Settings.Encrypt and then by PasswordCipher
                // with the master password, so import needs the password to read it.
                File.WriteAllText(Path.Combine(dir, "settings.list"), "<Serializer><GeneralOptions><UseMasterPassword>true</UseMasterPassword><HashCode>" + PasswordCipher.Encrypt("check", "master-1")
                    + "</HashCode></GeneralOptions><SettingsCollection xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><Settings xsi:type=\"S3Settings\"><Name>Work</Name><ID>1</ID><AWSKey>AKIDWORK</AWSKey>"
                    + "<UseSSL>true</UseSSL><AWSSecret>" + PasswordCipher.Encrypt(TorbeRo.Client.Options.Settings.Encrypt("s3cr3t"), "master-1") + "</AWSSecret></Settings></SettingsCollection></Serializer>");
                // Each entry pairs a local folder under the profile with work-bucket/name;
                // Instance2 holds the account's AWS key.
                Func<string, string> folder = name => "<SyncSettings><Name>" + name + "</Name><Instance1>My Computer</Instance1><Path1>" + Path.Combine(profile.Root, name)
                    + "</Path1><Instance2>AKIDWORK</Instance2><Path2>work-bucket/" + name + "</Path2></SyncSettings>";
                File.WriteAllText(Path.Combine(dir, "sync.list"), "<SyncFolders><SettingsCollection>" + folder("Docs") + folder("Music") + "</SettingsCollection></SyncFolders>");
                using (var page = new Folders())
                using (UiScript.Host(page))
                using (var script = new UiScript().On<ImportSyncFolders>(d =>
                {
                    foreach (ListViewItem item in UiScript.Field<ListView>(d, "listView").Items)
                        item.Checked = true;
                    UiScript.Field<Button>(d, "btnOK").PerformClick();
                }).On<MasterPassword>(m => UiScript.Field<Button>(m, "btnCancel").PerformClick())
                .On<ImportSyncFolders>(d => UiScript.Field<Button>(d, "btnOK").PerformClick())
                .On<MasterPassword>(m => { UiScript.Field<TextBox>(m, "txtMasterPassword").Text = "master-1"; UiScript.Field<Button>(m, "btnOK").PerformClick(); }))
                {
                    // Invokes the link's private click handler directly with a null event
                    // argument.
                    typeof(Folders).GetMethod("lnkImportSyncFolders_LinkClicked", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(page, new object[] { page, null });
                    Assert.True(script.Done);
                    Assert.Equal(2, UiScript.Field<DataGridView>(page, "dataGridView").Rows.Count);
                }
                var account = Accounts.Load(ProductSettings.AccountsSettingsFullPath).CBSettingsCollection.Single();
                var s3 = (TorbeRo.Client.Options.S3Settings)account.Settings;
                // The secret ends up decrypted to plain text, and the bucket comes from the first
                // segment of Path2.
                Assert.Equal(new object[] { "Work", "AKIDWORK", "s3cr3t", "work-bucket" }, new object[] { s3.Name, s3.AWSKey, s3.AWSSecret, account.BucketName });
                var pairs = ProductSettings.Load(ProductSettings.ProductSettingsFullPath).PairSettings;
                // CloudFolder is stored Base64-encoded; decoding gives back the sync entry names
                // in file order.
                Assert.Equal(new[] { "Docs", "Music" }, pairs.Select(p => StringCodec.DecodeBase64(p.CloudFolder)));
                Assert.Equal(new[] { Path.Combine(profile.Root, "Docs"), Path.Combine(profile.Root, "Music") }, pairs.Select(p => p.LocalFolder));
                Assert.All(pairs, p => Assert.Equal(new Guid(s3.ID), p.AccountID));
            }
        }
    }
}
