/*
 * Drives the options dialog's account page and its bucket and folder lists as a user would,
 * against a local S3 test server (MotoServer) and a throwaway settings profile (TestProfile).
 * Controls are reached by their field names through UiScript.Field, and private event handlers are
 * invoked by reflection. Modal dialogs opened by an action are answered by handlers registered
 * with UiScript.On, and each test checks script.Done afterwards. What OK saved is checked after
 * TestProfile.Reset, through ProductSettings and the text of the accounts file.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp.Controls;
using TorbeRo.Box.TrayApp.Controls.Options;
using TorbeRo.Box.TrayApp.Controls.Options.Accounts;
using TorbeRo.Box.TrayApp.Dialogs;
using TorbeRo.Client;
using TorbeRo.Client.Options;
using Xunit;
using UiText = TorbeRo.Box.TrayApp.Properties.Resources;

namespace TorbeRo.Tests
{
    public class AccountPageTests
    {
        /// <summary>
        /// Processes window messages every 10 ms until done() holds or 30 seconds pass, then
        /// asserts done(), so a wait that never ends fails the test instead of hanging it.
        /// </summary>
        internal static void Pump(Func<bool> done)
        {
            for (DateTime end = DateTime.Now.AddSeconds(30); !done() && DateTime.Now < end; System.Threading.Thread.Sleep(10))
                Application.DoEvents();
            Assert.True(done());
        }

        /// <summary>
        /// Fills an S3 account page for the server and picks the bucket from the list the page loads.
        /// </summary>
        internal static void FillAccount(S3Options page, MotoServer moto, string name, string bucketName)
        {
            // Fixed test keys are entered, and SSL is turned off so the page uses the server's
            // plain service point as given.
            UiScript.Field<TextBox>(page, "txtName").Text = name;
            UiScript.Field<TextBox>(page, "txtAccessKey").Text = "test-key";
            UiScript.Field<TextBox>(page, "txtSecurityKey").Text = "test-secret";
            UiScript.Field<TextBox>(page, "txtServicePoint").Text = moto.ServicePoint;
            UiScript.Field<CheckBox>(page, "chkUseSSL").Checked = false;
            PickBucket(page, bucketName);
        }

        internal static void PickBucket(BaseAccountOptions page, string bucketName)
        {
            // Invoking the drop-down handler loads the bucket names from the server; the name must
            // be among them before it is selected.
            ComboBox list = Load(UiScript.Field<SelectBucket>(page, "selectBucket"), "cmbBuckets", "cmbBuckets_DropDown");
            Assert.Contains(bucketName, list.Items.Cast<string>());
            list.SelectedItem = bucketName;
        }

        private static S3Options AccountPage(OptionsDialog dialog)
        {
            // The account page is nested in the dialog's StorageAccount control; the cast fails if
            // that page is not an S3 page.
            return (S3Options)UiScript.Field<BaseAccountOptions>(UiScript.Field<StorageAccount>(dialog, "storageAccount"), "m_accountOptionsControl");
        }

        private static string ErrorText(ErrorForm form)
        {
            // The form shows a progress bar while the check runs, so the text is read only after
            // the bar hides. OK then closes the form, and the description followed by the details
            // is returned.
            Pump(() => !UiScript.Field<ProgressBar>(form, "progressBar").Visible);
            string text = UiScript.Field<Label>(form, "lblDescr").Text + UiScript.Field<RichTextBox>(form, "tbDetails").Text;
            UiScript.Field<Button>(form, "bOk").PerformClick();
            return text;
        }

        /// <summary>
        /// Imports the account "Work" from an export file through the page's import link, on the server's address.
        /// </summary>
        private static void Import(S3Options page, TestProfile profile, MotoServer moto)
        {
            // The export holds one S3 account, Work, with its secret encrypted by
            // Settings.Encrypt, so a successful import shows it decrypted as s3cr3t; the export
            // has no service point element.
            string file = Path.Combine(profile.Root, "export.cb_cfg");
            File.WriteAllText(file, "<ExportProfile><Data><SettingsCollection xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><Settings xsi:type=\"S3Settings\">"
                + "<Name>Work</Name><ID>2</ID><AWSKey>AKIDWORK</AWSKey><UseSSL>false</UseSSL><AWSSecret>" + Settings.Encrypt("s3cr3t") + "</AWSSecret></Settings></SettingsCollection></Data></ExportProfile>");
            using (var script = new UiScript().On<ImportSettings>(d =>
            {
                UiScript.Field<TextBox>(d, "txtImportFile").Text = file;
                // The select list fills only when its drop-down handler runs, so the handler is
                // called directly before the first entry is chosen.
                typeof(ImportSettings).GetMethod("cbxSelectAccount_DropDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(d, new object[] { d, EventArgs.Empty });
                UiScript.Field<ComboBox>(d, "cbxSelectAccount").SelectedIndex = 0;
                UiScript.Field<Button>(d, "btnOK").PerformClick();
            }))
            {
                // Clicking the import link opens ImportSettings, which the handler above answers;
                // afterwards the page must hold the imported name and keys.
                typeof(BaseAccountOptions).GetMethod("lnkImport_LinkClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { page, null });
                Assert.True(script.Done);
            }
            Assert.Equal(new[] { "Work", "AKIDWORK", "s3cr3t" }, new[] { "txtName", "txtAccessKey", "txtSecurityKey" }.Select(n => UiScript.Field<TextBox>(page, n).Text));
            // The export carries no service point, so the page is set back to the test server's
            // address.
            UiScript.Field<TextBox>(page, "txtServicePoint").Text = moto.ServicePoint;
        }

        /// <summary>
        /// A saved account "moto" with the bucket "box"; the text of Accounts.xml.
        /// </summary>
        private static string SaveAccount(MotoServer moto)
        {
            // Registers and saves an S3 account for the server with bucket box; the returned file
            // text lets tests check later that OK left the file unchanged.
            moto.CreateBucket("box");
            ProductSettings.RegisteredAccounts.CBSettingsCollection.Add(new SolleToAccountSettings { Settings = moto.Account(), BucketName = "box" });
            ProductSettings.Save();
            return File.ReadAllText(ProductSettings.AccountsSettingsFullPath);
        }

        private static OptionsDialog Open(OptionsDialog.OptionsPage page)
        {
            var dialog = new OptionsDialog();
            dialog.SelectPage(page);
            // Shown modelessly so the test keeps control; one DoEvents pass lets the dialog load
            // its pages before any field is read.
            dialog.Show();
            Application.DoEvents();
            return dialog;
        }

        [Fact]
        public void AnImportedAccountIsSavedWithOkAndDroppedWithCancel()
        {
            using (var moto = new MotoServer())
            using (var profile = new TestProfile())
            {
                SaveAccount(moto);
                using (OptionsDialog dialog = Open(OptionsDialog.OptionsPage.Accounts))
                {
                    Import(AccountPage(dialog), profile, moto);
                    // Cancel must drop the import: the dialog reopened on another page still shows
                    // moto, and OK there keeps moto as the single account.
                    UiScript.Field<Button>(dialog, "btnCancel").PerformClick();
                    Assert.True(dialog.IsDisposed);
                }
                using (OptionsDialog dialog = Open(OptionsDialog.OptionsPage.Proxy))
                {
                    Assert.Equal("moto", UiScript.Field<TextBox>(AccountPage(dialog), "txtName").Text);
                    UiScript.Field<Button>(dialog, "btnOK").PerformClick();
                }
                TestProfile.Reset();
                Assert.Equal("moto", ProductSettings.RegisteredAccounts.CBSettingsCollection.Single().Settings.Name);

                using (OptionsDialog dialog = Open(OptionsDialog.OptionsPage.Accounts))
                {
                    Import(AccountPage(dialog), profile, moto);
                    // OK runs inside a UiScript with no handlers; afterwards the one saved account
                    // is Work, so the import replaced moto instead of being added beside it.
                    using (new UiScript())
                        UiScript.Field<Button>(dialog, "btnOK").PerformClick();
                    Assert.True(dialog.IsDisposed);
                }
                TestProfile.Reset();
                Assert.Equal("Work", ProductSettings.RegisteredAccounts.CBSettingsCollection.Single().Settings.Name);
            }
        }

        [Fact]
        public void OkOnAnotherPageSavesItWithoutCheckingTheUntouchedAccount()
        {
            using (var moto = new MotoServer())
            using (new TestProfile())
            {
                string saved = SaveAccount(moto);
                // The server now refuses the keys, so any check of the account would fail. Only
                // the sync period changes, and OK must save it while leaving Accounts.xml exactly
                // as it was.
                moto.RefuseKeys();
                using (OptionsDialog dialog = Open(OptionsDialog.OptionsPage.SyncOptions))
                {
                    UiScript.Field<ComboBox>(UiScript.Field<SyncOptions>(dialog, "syncOptions"), "cmbPeriod").Text = "120";
                    using (new UiScript())
                        UiScript.Field<Button>(dialog, "btnOK").PerformClick();
                    Assert.True(dialog.IsDisposed);
                }
                TestProfile.Reset();
                Assert.Equal(120, ProductSettings.Instance.CommonOptions.SyncPeriod);
                Assert.Equal(saved, File.ReadAllText(ProductSettings.AccountsSettingsFullPath));
            }
        }

        [Fact]
        public void OptionsDialogTestsAndSavesTheAccountWithThePairsCloudFolderAndRefusesAWrongKey()
        {
            using (var moto = new MotoServer())
            using (var profile = new TestProfile())
            {
                moto.CreateBucket("box");
                moto.CreateBucket("other");
                string shown = null;
                using (var dialog = new OptionsDialog())
                {
                    dialog.Show();
                    Application.DoEvents();
                    // Once the dialog is shown, the 32-pixel image list must hold exactly two
                    // images.
                    Assert.Equal(2, TorbeRo.Box.TrayApp.Utils.CloudStorageHelper.ImageList32.Images.Count);
                    S3Options page = AccountPage(dialog);
                    FillAccount(page, moto, "moto", "box");
                    using (var script = new UiScript().On<ErrorForm>(f => shown = ErrorText(f)))
                    {
                        // The Test button opens an ErrorForm whose text, read after the check
                        // ends, must be exactly the success message.
                        UiScript.Field<Button>(page, "btnTest").PerformClick();
                        Assert.True(script.Done);
                    }
                    Assert.Equal(UiText.strConnectionSuccess, shown);
                    using (new UiScript())
                        UiScript.Field<Button>(dialog, "btnOK").PerformClick();
                    Assert.True(dialog.IsDisposed);
                }
                TestProfile.Reset();
                var account = ProductSettings.RegisteredAccounts.CBSettingsCollection.Single();
                var s3 = (S3Settings)account.Settings;
                Assert.Equal(new object[] { "moto", "box", "test-secret", moto.ServicePoint, false },
                    new object[] { s3.Name, account.BucketName, s3.AWSSecret, s3.ServicePoint, s3.UseSSL });
                // Saving creates exactly one pair tied to the account's ID read as a GUID, with a
                // folder and a marker file for its cloud folder under bucket box. Listing the
                // bucket's folders returns only this pair's name.
                PairSettings pair = ProductSettings.Instance.PairSettings.Single();
                Assert.Equal(new Guid(s3.ID), pair.AccountID);
                StorageClient client = StoreFactory.CreateStore(s3);
                Assert.True(client.GetFolder("box/" + Localization.Messages.t() + "/" + pair.CloudFolder, false).Exists());
                Assert.True(client.GetFile("box/" + Localization.Messages.t() + Localization.Messages.W() + pair.CloudFolder, false).Exists());
                Assert.Equal(new[] { pair.Name }, SyncManager.ListBucketFolders(account));

                string saved = File.ReadAllText(ProductSettings.AccountsSettingsFullPath);
                using (var dialog = new OptionsDialog())
                {
                    dialog.Show();
                    Application.DoEvents();
                    S3Options page = AccountPage(dialog);
                    Assert.Equal("moto", UiScript.Field<TextBox>(page, "txtName").Text);
                    // The keys are refused before the import, so OK now checks the touched
                    // account: it shows an error naming the Access Key Id, keeps the dialog open
                    // and writes nothing.
                    moto.RefuseKeys();
                    Import(page, profile, moto);
                    using (var script = new UiScript().On<ErrorForm>(f => shown = ErrorText(f)))
                    {
                        UiScript.Field<Button>(dialog, "btnOK").PerformClick();
                        Assert.True(script.Done);
                    }
                    Assert.Contains("Access Key Id", shown);
                    Assert.False(dialog.IsDisposed);
                    Assert.Equal(saved, File.ReadAllText(ProductSettings.AccountsSettingsFullPath));

                    // Moving to the Sync options tab does not skip the check of the touched
                    // account. OK again opens an ErrorForm, which is closed once its check ends,
                    // and the dialog and file stay as they were.
                    UiScript.Field<TabControl>(dialog, "tabControl").SelectedTab = UiScript.Field<TabPage>(dialog, "tabPageSyncOptions");
                    using (var script = new UiScript().On<ErrorForm>(f =>
                    {
                        Pump(() => !UiScript.Field<ProgressBar>(f, "progressBar").Visible);
                        f.Close();
                    }))
                    {
                        UiScript.Field<Button>(dialog, "btnOK").PerformClick();
                        Assert.True(script.Done);
                    }
                    Assert.False(dialog.IsDisposed);
                    Assert.Equal(saved, File.ReadAllText(ProductSettings.AccountsSettingsFullPath));
                }
            }
        }
        /// <summary>
        /// Opens the list of a bucket or sync folder drop-down as the user does and waits for its load to end.
        /// </summary>
        private static ComboBox Load(UserControl select, string list, string handler)
        {
            // Invokes the drop-down handler as opening the list would, waits until m_loading turns
            // false, then closes the list; list and handler are the field and method names in the
            // control.
            var combo = UiScript.Field<ComboBox>(select, list);
            select.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(select, new object[] { combo, EventArgs.Empty });
            Pump(() => !UiScript.Field<bool>(select, "m_loading"));
            combo.DroppedDown = false;
            return combo;
        }

        [Fact]
        public void TheFolderListsKeepTheirEntriesWhenClearedAndLoadAgainAfterAFailedLoad()
        {
            using (var moto = new MotoServer())
            using (new TestProfile())
            using (var bucket = new SelectBucket())
            using (var folder = new SelectCloudFolder())
            {
                moto.CreateBucket("box");
                moto.CreateBucket("other");
                var account = new SolleToAccountSettings { Settings = moto.Account(), BucketName = "box" };
                foreach (string name in new[] { "Docs", "Photos" })
                    Assert.Equal(1, SyncManager.CreateFolderMarker(StringCodec.EncodeBase64(name), account) & SyncManager.CreateUploadMarker(StringCodec.EncodeBase64(name), account));

                bucket.Init(account);
                ComboBox buckets = Load(bucket, "cmbBuckets", "cmbBuckets_DropDown");
                // Clearing the selection keeps the loaded entries after the placeholder, and the
                // bucket name becomes empty.
                bucket.ClearBucket();
                Assert.Equal(new[] { UiText.strSpecifyBucket, "box", "other" }, buckets.Items.Cast<string>());
                Assert.Equal("", bucket.BucketName);

                folder.Init(account);
                ComboBox folders = Load(folder, "comboBox", "comboBox_DropDown");
                folder.ClearItem();
                Assert.Equal(new[] { UiText.strSelectSync, "Docs", "Photos" }, folders.Items.Cast<string>());

                moto.RefuseKeys();
                // With the keys refused, a changed connection makes the next load fail, and the
                // list keeps only its placeholder.
                bucket.OnConnectionChanged();
                Load(bucket, "cmbBuckets", "cmbBuckets_DropDown");
                Assert.Equal(new[] { UiText.strSpecifyBucket }, buckets.Items.Cast<string>());
            }
        }

        /// <summary>
        /// An HTTP server on a free local port that hands its first <paramref name="hold"/> requests to the test
        /// unanswered and refuses the others at once.
        /// </summary>
        internal static HttpListener HoldingServer(int hold, BlockingCollection<HttpListenerContext> held, out string url)
        {
            // Binding to port 0 makes the system pick a free port, which is read and released
            // before HttpListener takes it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var server = new HttpListener();
            server.Prefixes.Add(url + "/");
            server.Start();
            // A pool thread accepts requests. With hold = 2, requests 0 and 1 go unanswered into
            // held, and request 2 onward gets 403 at once. The loop ends when GetContext throws,
            // as it does once the listener is closed, and that exception is swallowed.
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    for (int i = 0; ; i++)
                    {
                        HttpListenerContext context = server.GetContext();
                        if (i < hold)
                            held.Add(context);
                        else
                        {
                            context.Response.StatusCode = 403;
                            context.Response.Close();
                        }
                    }
                }
                catch (Exception) { }
            });
            return server;
        }

        [Fact]
        public void AConnectionTestThatIsCancelledDoesNotAnswerTheNextOne()
        {
            var held = new BlockingCollection<HttpListenerContext>();
            string url;
            using (new TestProfile())
            using (HttpListener server = HoldingServer(2, held, out url))
            using (var page = new S3Options())
            using (UiScript.Host(page))
            {
                UiScript.Field<TextBox>(page, "txtAccessKey").Text = "test-key";
                UiScript.Field<TextBox>(page, "txtSecurityKey").Text = "test-secret";
                UiScript.Field<TextBox>(page, "txtServicePoint").Text = url;
                UiScript.Field<CheckBox>(page, "chkUseSSL").Checked = false;
                HttpListenerContext first = null;
                bool connecting = false;
                // The first ErrorForm waits for the first request to reach the server, then
                // presses OK while that request is still unanswered.
                using (var script = new UiScript().On<ErrorForm>(f =>
                {
                    Assert.True(held.TryTake(out first, 30000));
                    UiScript.Field<Button>(f, "bOk").PerformClick();
                }).On<ErrorForm>(f =>
                {
                    HttpListenerContext second;
                    Assert.True(held.TryTake(out second, 30000));
                    // The first request is aborted only now. After three seconds of message
                    // pumping, the second form's progress bar must still be visible, showing that
                    // the first answer did not end the second test.
                    first.Response.Abort();
                    for (DateTime end = DateTime.Now.AddSeconds(3); DateTime.Now < end; Thread.Sleep(10))
                        Application.DoEvents();
                    connecting = UiScript.Field<ProgressBar>(f, "progressBar").Visible;
                    second.Response.Abort();
                    ErrorText(f);
                }))
                {
                    // Test is clicked twice, and the two ErrorForm handlers answer the first and
                    // the second form in turn.
                    UiScript.Field<Button>(page, "btnTest").PerformClick();
                    UiScript.Field<Button>(page, "btnTest").PerformClick();
                    Assert.True(script.Done);
                }
                Assert.True(connecting);
            }
        }

        [Fact]
        public void TestingTheCertificateAsksAboutAnUntrustedOneAndConnectsOnceItIsTrusted()
        {
            int port;
            using (new TestProfile())
            using (System.Diagnostics.Process moto = CertificateTests.StartSslMoto(out port))
            using (var page = new S3Options())
            using (UiScript.Host(page))
            {
                try
                {
                    // The watcher from GetInstance and the static loader outlive this test, so the
                    // finally block turns them back off and kills the server.
                    CertificateWatcher.GetInstance().SetEnabled(true);
                    CertificateWatcher.IgnoreListLoader = () => TorbeRo.Base.Options.Certificates.SslIgnoreListInOptions.Load(ProductSettings.CertificateExceptionsFullPath);
                    UiScript.Field<TextBox>(page, "txtAccessKey").Text = "test-key";
                    UiScript.Field<TextBox>(page, "txtSecurityKey").Text = "test-secret";
                    UiScript.Field<TextBox>(page, "txtServicePoint").Text = "https://127.0.0.1:" + port;
                    Assert.True(UiScript.Field<LinkLabel>(page, "lnkTestCertificate").Visible);
                    string shown = null;
                    // The untrusted certificate brings up SSLCertificateActionDialog, which is
                    // answered with OK to trust it; the connection check that follows must report
                    // success.
                    using (var script = new UiScript().On<SSLCertificateActionDialog>(d => UiScript.Field<Button>(d, "btnOK").PerformClick()).On<ErrorForm>(f => shown = ErrorText(f)))
                    {
                        typeof(BaseAccountOptions).GetMethod("lnkTestCertificate_LinkClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { page, null });
                        Assert.True(script.Done);
                    }
                    Assert.Equal(UiText.strConnectionSuccess, shown);
                }
                finally
                {
                    CertificateWatcher.GetInstance().SetEnabled(false);
                    CertificateWatcher.IgnoreListLoader = null;
                    moto.Kill();
                }
            }
        }
    }
}
