/*
 * Exercises StorageClient in two settings: over an S3 account served by MotoServer, and over the
 * local disk through SettingsStorageClient with PhysicalFileSettings. The S3 test walks buckets
 * and folders, uploads a local file, and checks that its original modification time, content and
 * stamp come back; it then deletes a subtree. The disk test checks the order in which
 * ListRecursive yields entries and the exception raised for a missing folder. The last test checks
 * the IOException messages that TestConnection raises for a refused key and for a bad endpoint.
 */
using System;
using System.IO;
using System.Linq;
using TorbeRo.Client;
using TorbeRo.Client.Options;
using Xunit;

namespace TorbeRo.Tests
{
    public class StorageClientTests
    {
        /// <summary>
        /// Flattens entries to their paths, with a trailing '/' on folders so the expected arrays
        /// can tell folders from files.
        /// </summary>
        private static string[] Paths(System.Collections.Generic.IEnumerable<StorageEntry> entries)
        {
            return entries.Select(e => e.Path + (e is StorageFolder ? "/" : "")).ToArray();
        }

        [Fact]
        public void S3AccountListsCreatesUploadsStampsAndDeletes()
        {
            using (var moto = new MotoServer())
            using (var profile = new TestProfile())
            {
                moto.CreateBucket("box");
                moto.CreateBucket("other");
                new TorbeRo.Box.Engine.ProxySettings().Apply(); // as the program does at start: the system's proxy
                StorageClient client = StoreFactory.CreateStore(moto.Account());
                // At the root, each bucket is listed as a folder.
                Assert.Equal(new[] { "box/", "other/" }, Paths(client.GetRoot().List("", null)));

                // Folder paths work with or without a trailing '/', as this line and the next
                // show.
                client.GetFolder("box/sys/", true).CreateFolder("pair");
                Assert.True(client.GetFolder("box/sys/pair", false).Exists());
                // A folder that was never created reports Exists as false rather than failing.
                Assert.False(client.GetRoot().GetFolder("box/sys/none").Exists());

                string local = Path.Combine(profile.Root, "a.txt");
                File.WriteAllText(local, "hello");
                var modified = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc).AddTicks(1234567);
                File.SetLastWriteTimeUtc(local, modified);
                // The local file is read through the disk client so its modification time can be
                // passed on as the original time of the upload.
                StorageFile source = new SettingsStorageClient(new PhysicalFileSettings()).GetFile(local, true);
                using (Stream content = source.OpenRead())
                    client.GetFolder("box/sys/pair/sub", true).CreateFile("a.txt", content, source.GetOriginalModifiedTime(), DateTime.MinValue);

                StorageFolder pair = client.GetRoot().GetFolder("box/sys/pair");
                // Uploading into sub created that folder as well. On S3 the folder is listed
                // before its file, unlike the disk listing in the next test.
                Assert.Equal(new[] { "box/sys/pair/sub/", "box/sys/pair/sub/a.txt" }, Paths(pair.ListRecursive(null)));
                // List returns only direct children: pair/ but not its contents.
                Assert.Equal(new[] { "box/sys/pair/" }, Paths(client.GetFolder("box/sys", true).List("", null)));
                StorageFile uploaded = client.GetFile("box/sys/pair/sub/a.txt", true);
                // The original modified time survives the round trip exactly. The disk client's
                // LastModified, however, loses the last tick digit: 1234567 extra ticks come back
                // as 1234560.
                Assert.Equal(source.LastModified, uploaded.GetOriginalModifiedTime());
                Assert.Equal(modified.AddTicks(-7), source.LastModified);
                Assert.Equal("hello", new StreamReader(uploaded.OpenRead()).ReadToEnd());
                // The Last-Modified header holds the upload time, near now, not the file's own
                // modification time.
                Assert.InRange(DateTime.Parse(uploaded.Headers["Last-Modified"].Value).ToUniversalTime(), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));

                // Seven extra ticks check that the stamp keeps full tick precision. A missing
                // file's stamp is DateTime.MinValue.
                var stamp = DateTime.UtcNow.AddTicks(7);
                client.GetFolder("box/sys/marks/", true).CreateFile("m", new MemoryStream(), DateTime.MinValue, stamp);
                Assert.Equal(stamp.Ticks, client.GetFile("box/sys/marks/m", true).GetStamp().Ticks);
                Assert.Equal(DateTime.MinValue, client.GetFile("box/sys/marks/none", true).GetStamp());

                // Deleting pair removes its whole subtree, while the marks folder beside it stays.
                pair.Delete(false);
                Assert.Equal(new[] { "box/sys/marks/", "box/sys/marks/m" }, Paths(client.GetFolder("box/sys", true).ListRecursive(null)));
                Assert.False(client.GetFile("box/sys/pair/sub/a.txt", false).Exists());
            }
        }

        [Fact]
        public void LocalDiskListsATreeRecursivelyWithFoldersAfterTheirContents()
        {
            using (var profile = new TestProfile())
            {
                // Builds sync/a.txt and sync/sub/deep/b.txt so the listing spans two folder
                // levels.
                Directory.CreateDirectory(Path.Combine(profile.Root, "sync", "sub", "deep"));
                File.WriteAllText(Path.Combine(profile.Root, "sync", "sub", "deep", "b.txt"), "b");
                File.WriteAllText(Path.Combine(profile.Root, "sync", "a.txt"), "a");
                StorageClient disk = new SettingsStorageClient(new PhysicalFileSettings());
                string root = Path.Combine(profile.Root, "sync");

                var entries = disk.GetRoot().GetFolder(root).ListRecursive(null);

                // The disk listing puts files first and each folder after its contents (deep
                // before sub), with backslash separators inside paths. Substring strips the root
                // and its separator.
                Assert.Equal(new[] { "a.txt", "sub\\deep\\b.txt", "sub\\deep/", "sub/" }, Paths(entries).Select(p => p.Substring(root.Length + 1)));
                // Entry 1 is b.txt, whose ParentPath is the deep folder.
                Assert.Equal(root + "\\sub\\deep", entries[1].ParentPath);
                // A missing folder is not reported as empty: ListRecursive throws
                // DirectoryNotFoundException.
                Assert.Throws<DirectoryNotFoundException>(() => disk.GetFolder(root + "\\missing", true).ListRecursive(null));
            }
        }

        [Fact]
        public void TestConnectionRefusesAWrongEndpointOrKeyAndPassesAGoodOne()
        {
            using (var moto = new MotoServer())
            {
                // A working account passes without throwing.
                StoreFactory.CreateStore(moto.Account()).TestConnection(new DefaultSyncToken());

                // After RefuseKeys the server rejects the key, and the failure surfaces as an
                // IOException whose message mentions the Access Key Id.
                moto.RefuseKeys();
                var wrongKey = Assert.Throws<IOException>(() => StoreFactory.CreateStore(moto.Account()).TestConnection(new DefaultSyncToken()));
                Assert.Contains("Access Key Id", wrongKey.Message);
                S3Settings closed = moto.Account();
                // An endpoint on port 1 also fails, and the message names that endpoint.
                closed.ServicePoint = "http://127.0.0.1:1";
                var wrongEndpoint = Assert.Throws<IOException>(() => StoreFactory.CreateStore(closed).TestConnection(new DefaultSyncToken()));
                Assert.Contains("http://127.0.0.1:1", wrongEndpoint.Message);
            }
        }
    }
}
