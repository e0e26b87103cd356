/*
 * Checks that TestForm shows a synced pair after one real round. The test registers an account and
 * an active pair and lets a SyncManager finish its first round. It then hands the manager to the
 * form with ApplyState, clicks the query buttons and reads the resulting list views. Private
 * controls are reached through the reflection helper Field.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp;
using TorbeRo.Client.Options;
using Xunit;

namespace TorbeRo.Tests
{
    public class TestFormTests
    {
        /// <summary>
        /// Reads a private instance field by name. With a wrong name GetField returns null, and the
        /// call fails with a NullReferenceException.
        /// </summary>
        private static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        [Fact]
        public void TestFormShowsThePairAndListsLocalCloudAndIndexedItems()
        {
            using (var moto = new MotoServer())
            using (var profile = new TestProfile())
            {
                moto.CreateBucket("box");
                S3Settings account = moto.Account();
                ProductSettings.RegisteredAccounts.CBSettingsCollection.Add(new SolleToAccountSettings { Settings = account, BucketName = "box" });
                string root = Directory.CreateDirectory(Path.Combine(profile.Root, "Docs")).FullName;
                File.WriteAllText(Path.Combine(root, "a.txt"), "a");
                ProductSettings.Instance.PairSettings.Add(new PairSettings { Active = true, Name = "Docs", LocalFolder = root, CloudFolder = StringCodec.EncodeBase64("Docs"), AccountID = new Guid(account.ID) });
                ProductSettings.Save();
                var done = new ManualResetEvent(false);
                var manager = new SyncManager(ProductSettings.Instance, ProductSettings.RegisteredAccounts);
                // The handler stops the timer after the first round, so no further round runs
                // while the form is read.
                manager.AddSyncResultReported(new EventHandler<TransferProgressEventArgs>((s, e) => { manager.SyncTimer.Stop(); done.Set(); }));
                Assert.True(done.WaitOne(60000));

                using (var form = new TestForm())
                {
                    // The form is filled from the manager with ApplyState before it is shown and
                    // inspected.
                    form.ApplyState(manager);
                    form.Show();
                    // The account label includes the pair's local folder.
                    Assert.Contains(root, Field<Label>(form, "accountLabel").Text);
                    ListView query = Field<ListView>(form, "queryListView");
                    // The global query lists the indexed file by its full path.
                    Field<Button>(form, "globalQueryButton").PerformClick();
                    Assert.Equal(new[] { Path.Combine(root, "a.txt") }, query.Items.Cast<ListViewItem>().Select(i => i.Text.Replace('\\', '/')));
                    // The first local query yields a single item named a.txt; the second fills
                    // localListView with the bare name.
                    Field<Button>(form, "localQuery1Button").PerformClick();
                    Assert.Equal("a.txt", Path.GetFileName(query.Items.Cast<ListViewItem>().Single().Text));
                    Field<Button>(form, "localQuery2Button").PerformClick();
                    Assert.Equal("a.txt", Field<ListView>(form, "localListView").Items.Cast<ListViewItem>().Single().Text);
                }
            }
        }
    }
}
