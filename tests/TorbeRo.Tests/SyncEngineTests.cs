/*
 * Drives SyncManager end to end against a MotoServer bucket and a temporary profile, one round at
 * a time. The nested Engine subscribes to round results, stops the timer when a round ends and
 * queues each result. A test therefore restarts the timer to run the next round and reads the
 * outcome as a string of counts. Local and Cloud flatten both sides into sorted relative paths so
 * they can be compared directly. RegisterAccount and AddPair put an account and pairs into
 * ProductSettings, which each test saves before building an Engine.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using TorbeRo.Box.Engine;
using TorbeRo.Client;
using TorbeRo.Client.Options;
using Xunit;
using Messages = Localization.Messages;

namespace TorbeRo.Tests
{
    public class SyncEngineTests
    {
        private const string Bucket = "box";

        /// <summary>
        /// An engine for the saved profile whose rounds the test starts one by one through its timer.
        /// </summary>
        private sealed class Engine
        {
            /// <summary>
            /// Holds one result per finished round until Result takes it; the handler adds to it
            /// from the engine's side while the test thread waits.
            /// </summary>
            private readonly BlockingCollection<TransferProgress> m_results = new BlockingCollection<TransferProgress>();

            public Engine()
            {
                // The manager reads the pairs and accounts the test has already put into
                // ProductSettings.
                Manager = new SyncManager(ProductSettings.Instance, ProductSettings.RegisteredAccounts);
                Manager.AddSyncResultReported(new EventHandler<TransferProgressEventArgs>((sender, e) =>
                {
                    // Stopping the timer inside the handler means the next round waits for the
                    // test's own Start, so the counts in one result belong to a single round.
                    Manager.SyncTimer.Stop();
                    m_results.Add(e.GetProgress());
                }));
            }

            public SyncManager Manager { get; }

            /// <summary>
            /// Waits for the round that is under way (the first starts with the engine) and gives its result as
            /// operation, uploaded, downloaded, deleted locally, deleted in the cloud.
            /// </summary>
            public string Result()
            {
                TransferProgress result;
                // Fails the test if no round reports within 60 seconds. For example, SyncComplete
                // 0 2 2 0 reads as two downloads and two local deletions.
                Assert.True(m_results.TryTake(out result, 60000), "no round ended");
                return string.Join(" ", result.Operation, result.CurrentValue, result.MaxValue, result.MinValue, result.ItemCount);
            }

            public string Round()
            {
                // Restarts the timer that the result handler stopped, then waits for the round it
                // starts.
                Manager.SyncTimer.Start(0, 1);
                return Result();
            }
        }

        private static string[] Local(string root)
        {
            // Relative paths with '/' separators and folders suffixed '/', sorted ordinally so the
            // array matches Cloud for the same tree.
            return Directory.GetFileSystemEntries(root, "*", SearchOption.AllDirectories)
                .Select(p => p.Substring(root.Length + 1).Replace('\\', '/') + (Directory.Exists(p) ? "/" : "")).OrderBy(p => p, StringComparer.Ordinal).ToArray();
        }

        private static string[] Cloud(StorageFolder folder)
        {
            // Strips the folder's own path and the '/' after it from each entry.
            return folder.ListRecursive(null).Select(e => e.Path.Substring(folder.Path.Length + 1) + (e is StorageFolder ? "/" : ""))
                .OrderBy(p => p, StringComparer.Ordinal).ToArray();
        }

        private static void Put(StorageFolder folder, string name, string text)
        {
            folder.CreateFile(name, new MemoryStream(Encoding.UTF8.GetBytes(text)), DateTime.UtcNow, DateTime.MinValue);
        }

        [Fact]
        public void RoundsCarryChangesBothWaysOnceAndTheStateOutlivesTheEngine()
        {
            using (var moto = new MotoServer())
            using (var profile = new TestProfile())
            {
                S3Settings account = RegisterAccount(moto);
                string root = Path.Combine(profile.Root, "Docs");
                string pairName = StringCodec.EncodeBase64("Docs");
                ProductSettings.Instance.PairSettings.Add(new PairSettings { Active = true, Name = "Docs", LocalFolder = root, CloudFolder = pairName, AccountID = new Guid(account.ID) });
                // Deleted local files go to the trash. Once the engine exists, the static
                // SyncManager.DeleteToTrash is asserted to reflect this.
                ProductSettings.Instance.CommonOptions.DeleteToTrash = YesNo.yes;
                // The listings of root below contain only synced entries, so nothing else ends up
                // inside the pair's folder.
                ProductSettings.Instance.CommonOptions.SystemFolder = ".elsewhere";
                ProductSettings.Save();
                Directory.CreateDirectory(Path.Combine(root, "sub"));
                File.WriteAllText(Path.Combine(root, "a.txt"), "a1");
                File.WriteAllText(Path.Combine(root, "x.txt"), "x");
                File.WriteAllText(Path.Combine(root, "sub", "x.txt"), "sub x");
                StorageClient client = StoreFactory.CreateStore(account);
                // cloud is where the pair's files land; markers is where the test writes a stamp
                // file named after the pair.
                StorageFolder cloud = client.GetFolder(Bucket + "/" + Messages.t() + "/" + pairName, true);
                StorageFolder markers = client.GetFolder(Bucket + "/" + Messages.t() + Messages.W(), true);

                var engine = new Engine();
                Assert.True(SyncManager.DeleteToTrash);
                // The first round makes four uploads, matching the four entries then in the cloud,
                // and nothing else.
                Assert.Equal("SyncComplete 4 0 0 0", engine.Result());
                Assert.Equal(new[] { "a.txt", "sub/", "sub/x.txt", "x.txt" }, Cloud(cloud));

                ProductSettings.Save();
                // Saving unchanged settings gives the next round nothing to do.
                Assert.Equal("SyncSkipped 0 0 0 0", engine.Round());

                // Waits over a second so the cloud writes below fall in a later second than the
                // first round.
                Thread.Sleep(1100);
                Put(cloud, "a.txt", "a2");
                Put(cloud, "c.txt", "c");
                client.GetFile(cloud.Path + "/x.txt", true).Delete(false);
                client.GetFile(cloud.Path + "/sub/x.txt", true).Delete(false);
                // Changes made only in the cloud are followed by a fresh stamp file named after
                // the pair, as every cloud-side step in these tests is before its round.
                markers.CreateFile(pairName, new MemoryStream(), DateTime.MinValue, DateTime.UtcNow);
                // Two downloads (a.txt now a2, and the new c.txt) and two local deletions (x.txt
                // and sub/x.txt, both gone from the cloud).
                Assert.Equal("SyncComplete 0 2 2 0", engine.Round());
                Assert.Equal(new[] { "a.txt", "c.txt", "sub/" }, Local(root));
                Assert.Equal("a2", File.ReadAllText(Path.Combine(root, "a.txt")));

                File.WriteAllText(Path.Combine(root, "a.txt"), "a3");
                // Dating a.txt a minute ahead keeps the local edit the newer one.
                File.SetLastWriteTimeUtc(Path.Combine(root, "a.txt"), DateTime.UtcNow.AddMinutes(1));
                File.Delete(Path.Combine(root, "c.txt"));
                File.WriteAllText(Path.Combine(root, "sub", "d.txt"), "d");
                // Two uploads (a.txt and sub/d.txt) and one cloud deletion (c.txt). No stamp file
                // is written for these local-only changes.
                Assert.Equal("SyncComplete 2 0 0 1", engine.Round());
                Assert.Equal(new[] { "a.txt", "sub/", "sub/d.txt" }, Cloud(cloud));
                Assert.Equal("a3", new StreamReader(client.GetFile(cloud.Path + "/a.txt", true).OpenRead()).ReadToEnd());

                File.WriteAllText(Path.Combine(root, "e.txt"), "e");
                Put(cloud, "f.txt", "f");
                markers.CreateFile(pairName, new MemoryStream(), DateTime.MinValue, DateTime.UtcNow);
                // Changes on both sides in one round: e.txt goes up and f.txt comes down, after
                // which both sides list the same tree.
                Assert.Equal("SyncComplete 1 1 0 0", engine.Round());
                Assert.Equal(new[] { "a.txt", "e.txt", "f.txt", "sub/", "sub/d.txt" }, Local(root));
                Assert.Equal(Local(root), Cloud(cloud));

                // e.txt is deleted locally but rewritten in the cloud a second later. The round
                // then downloads e2 instead of deleting the cloud copy.
                File.Delete(Path.Combine(root, "e.txt"));
                Thread.Sleep(1100);
                Put(cloud, "e.txt", "e2");
                markers.CreateFile(pairName, new MemoryStream(), DateTime.MinValue, DateTime.UtcNow);
                Assert.Equal("SyncComplete 0 1 0 0", engine.Round());
                Assert.Equal("e2", File.ReadAllText(Path.Combine(root, "e.txt")));
                Assert.Equal(Local(root), Cloud(cloud));
                // Stops the first engine before a second one starts over the same folders.
                engine.Manager.SyncTimer.Stop();

                // A second manager over the same saved profile skips its first round, so what the
                // first engine recorded about both sides outlived it.
                var restarted = new Engine();
                Assert.Equal("SyncSkipped 0 0 0 0", restarted.Result());
                restarted.Manager.SyncTimer.Stop();
            }
        }

        /// <summary>
        /// A registered account of the server with its bucket; the caller saves the settings.
        /// </summary>
        private static S3Settings RegisterAccount(MotoServer moto)
        {
            moto.CreateBucket(Bucket);
            S3Settings account = moto.Account();
            ProductSettings.RegisteredAccounts.CBSettingsCollection.Add(new SolleToAccountSettings { Settings = account, BucketName = Bucket });
            return account;
        }

        /// <summary>
        /// An active pair of the account with a local folder under the profile; the caller saves the settings.
        /// </summary>
        private static string AddPair(TestProfile profile, S3Settings account, string name)
        {
            string root = Path.Combine(profile.Root, name);
            Directory.CreateDirectory(root);
            ProductSettings.Instance.PairSettings.Add(new PairSettings { Active = true, Name = name, LocalFolder = root, CloudFolder = StringCodec.EncodeBase64(name), AccountID = new Guid(account.ID) });
            return root;
        }

        [Fact]
        public void ARoundThatFailsOnAMissingFolderLetsTheNextRoundsRun()
        {
            using (var moto = new MotoServer())
            using (var profile = new TestProfile())
            {
                S3Settings account = RegisterAccount(moto);
                string docs = AddPair(profile, account, "Docs");
                string pics = AddPair(profile, account, "Pics");
                ProductSettings.Save();
                File.WriteAllText(Path.Combine(docs, "a.txt"), "a");
                File.WriteAllText(Path.Combine(pics, "p.txt"), "p");
                StorageFolder cloud = StoreFactory.CreateStore(account).GetFolder(Bucket + "/" + Messages.t(), true);
                var engine = new Engine();
                // Both pairs upload their single file in the first round.
                Assert.Equal("SyncComplete 2 0 0 0", engine.Result());

                // Moving Pics away leaves one pair without its local folder, and the round reports
                // SyncSkipped with zero counts.
                Directory.Move(pics, pics + ".away");
                Assert.Equal("SyncSkipped 0 0 0 0", engine.Round());
                File.WriteAllText(Path.Combine(docs, "b.txt"), "b");
                // This round's result is not checked. The loop polls the cloud for up to ten
                // seconds (100 tries of 100 ms) for Docs' b.txt, showing the other pair still
                // syncs.
                engine.Round();
                for (int i = 0; i < 100 && !Cloud(cloud).Contains(StringCodec.EncodeBase64("Docs") + "/b.txt"); i++)
                    Thread.Sleep(100);
                Assert.Contains(StringCodec.EncodeBase64("Docs") + "/b.txt", Cloud(cloud));

                // With the folder back, Pics syncs again, and its new q.txt is the only upload.
                Directory.Move(pics + ".away", pics);
                File.WriteAllText(Path.Combine(pics, "q.txt"), "q");
                Assert.Equal("SyncComplete 1 0 0 0", engine.Round());
                Assert.Contains(StringCodec.EncodeBase64("Pics") + "/q.txt", Cloud(cloud));
                engine.Manager.SyncTimer.Stop();
            }
        }

        [Fact]
        public void APauseDuringARoundLetsTheRoundsRunAgainOnResume()
        {
            using (var moto = new MotoServer())
            using (var profile = new TestProfile())
            {
                S3Settings account = RegisterAccount(moto);
                string docs = AddPair(profile, account, "Docs");
                AddPair(profile, account, "Pics");
                ProductSettings.Save();
                var engine = new Engine();
                // Consumes the first round's result so the next Result belongs to the round
                // started below.
                engine.Result();

                // Switches the sync mode the way the tray icon does: set SyncType, then call
                // ToggleSyncMode.
                Action<ManualAuto> pressTrayIcon = mode =>
                {
                    ProductSettings.Instance.CommonOptions.SyncType = mode;
                    engine.Manager.ToggleSyncMode();
                };
                var paused = new ManualResetEventSlim();
                // Only on the first SyncStarted does the handler switch to manual mid-round; later
                // starts just set the already-set event.
                engine.Manager.AddSyncStarted(new EventHandler<EventArgs>((sender, e) =>
                {
                    if (!paused.IsSet)
                        pressTrayIcon(ManualAuto.manual);
                    paused.Set();
                }));
                // The paused round still ends with a result; otherwise Round would fail after its
                // 60-second wait.
                engine.Round();
                Assert.True(paused.Wait(60000));
                // Polls for up to 60 seconds (600 × 100 ms) for SyncPhase to fall back to 0.
                for (int i = 0; i < 600 && engine.Manager.SyncPhase != 0; i++)
                    Thread.Sleep(100);
                Assert.Equal(0, engine.Manager.SyncPhase);

                // Back in auto mode, a new file must reach the cloud within ten rounds.
                pressTrayIcon(ManualAuto.auto);
                File.WriteAllText(Path.Combine(docs, "a.txt"), "a");
                StorageFolder cloud = StoreFactory.CreateStore(account).GetFolder(Bucket + "/" + Messages.t(), true);
                for (int i = 0; i < 10 && !Cloud(cloud).Contains(StringCodec.EncodeBase64("Docs") + "/a.txt"); i++)
                    engine.Round();
                Assert.Contains(StringCodec.EncodeBase64("Docs") + "/a.txt", Cloud(cloud));
                engine.Manager.SyncTimer.Stop();
            }
        }

        [Fact]
        public void ADownloadedFileKeepsTheModificationTimeItHadInTheCloud()
        {
            using (var moto = new MotoServer())
            using (var profile = new TestProfile())
            {
                S3Settings account = RegisterAccount(moto);
                string root = AddPair(profile, account, "Docs");
                ProductSettings.Save();
                File.WriteAllText(Path.Combine(root, "a.txt"), "a1");
                // a1 is dated two hours back, older than the time the cloud copy is given below.
                File.SetLastWriteTimeUtc(Path.Combine(root, "a.txt"), DateTime.UtcNow.AddHours(-2));
                StorageClient client = StoreFactory.CreateStore(account);
                string pairName = StringCodec.EncodeBase64("Docs");
                StorageFolder cloud = client.GetFolder(Bucket + "/" + Messages.t() + "/" + pairName, true);
                var engine = new Engine();
                Assert.Equal("SyncComplete 1 0 0 0", engine.Result());

                Thread.Sleep(1100);
                // Cuts the time of one hour ago down to whole seconds by integer division of its
                // ticks; for example, 12.3456789 s worth of ticks becomes 12 s. The exact equality
                // check after the download compares against this value.
                DateTime changed = new DateTime(DateTime.UtcNow.AddHours(-1).Ticks / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond, DateTimeKind.Utc);
                cloud.CreateFile("a.txt", new MemoryStream(Encoding.UTF8.GetBytes("a2")), changed, DateTime.MinValue);
                client.GetFolder(Bucket + "/" + Messages.t() + Messages.W(), true).CreateFile(pairName, new MemoryStream(), DateTime.MinValue, DateTime.UtcNow);
                // One download, and nothing else.
                Assert.Equal("SyncComplete 0 1 0 0", engine.Round());
                Assert.Equal("a2", File.ReadAllText(Path.Combine(root, "a.txt")));
                // The local file takes the modification time the cloud copy was created with, not
                // the time of the download.
                Assert.Equal(changed, File.GetLastWriteTimeUtc(Path.Combine(root, "a.txt")));
                // The downloaded change is not uploaded back: the next round is skipped.
                Assert.Equal("SyncSkipped 0 0 0 0", engine.Round());
                engine.Manager.SyncTimer.Stop();
            }
        }

        [Fact]
        public void FolderAndUploadMarkersCreateAndListAPairsFolder()
        {
            using (var moto = new MotoServer())
            using (var profile = new TestProfile())
            {
                moto.CreateBucket(Bucket);
                var account = new SolleToAccountSettings { Settings = moto.Account(), BucketName = Bucket };
                string name = StringCodec.EncodeBase64("Photos");

                // Each marker call returns 1 the first time and 2 when repeated for the same name.
                Assert.Equal(new[] { 1, 2, 1, 2 }, new[] { SyncManager.CreateFolderMarker(name, account), SyncManager.CreateFolderMarker(name, account),
                    SyncManager.CreateUploadMarker(name, account), SyncManager.CreateUploadMarker(name, account) });
                StorageClient client = StoreFactory.CreateStore(account.Settings);
                // A folder whose name is not valid Base64 (a space and '!' are outside its
                // alphabet) is left out, while ListBucketFolders returns the valid names decoded.
                client.GetFolder(Bucket + "/" + Messages.t(), true).CreateFolder("not encoded!");
                Assert.Equal(new[] { "Photos" }, SyncManager.ListBucketFolders(account));
                // The upload marker is a file whose stamp is the time of the call.
                Assert.InRange(client.GetFile(Bucket + Messages.aK() + name, true).GetStamp(), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
            }
        }
    }
}
