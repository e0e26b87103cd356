/*
 * Checks that ProductSettings saves and reloads its values and that CheckLocalPath validates
 * folders, using a throwaway profile. The first test fills in accounts, proxy, pairs, logging and
 * common options, and saves them. It then checks that the account file on disk holds neither the
 * S3 secret nor the proxy password in plain text, resets, and verifies that every value reads
 * back. The second test builds folders under the profile and checks each message CheckLocalPath
 * returns. An empty string from CheckLocalPath means the path is accepted.
 */
using System;
using System.IO;
using System.Linq;
using TorbeRo.Base;
using TorbeRo.Box.Engine;
using TorbeRo.Client.Options;
using Xunit;

namespace TorbeRo.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SavedProfileLoadsBackEqualWithSecretsEncrypted()
        {
            // TestProfile supplies the Root folder the test writes under and is disposed when the
            // block ends.
            using (var profile = new TestProfile())
            {
                var s3 = new S3Settings { Name = "Work", AWSKey = "AKIDTEST", AWSSecret = "s3cr3t-value", ServicePoint = "http://127.0.0.1:9000", UseSSL = false, IsGovCloudAccount = true };
                ProductSettings.RegisteredAccounts.CBSettingsCollection.Add(new SolleToAccountSettings { Settings = s3, BucketName = "bucket-one" });
                ProductSettings.RegisteredAccounts.ProxySettings = new ProxySettings { UseDefault = false, Address = "proxy.local", Port = 3128, UseAuthentication = true, User = "bob", Password = "proxy-pass", Domain = "corp" };
                var pair = ProductSettings.GetDefaultPairSettings();
                // The default pair takes the new account's ID, and the second pair reuses it, so
                // every loaded pair is later expected to carry this one account ID.
                pair.AccountID = new Guid(s3.ID);
                ProductSettings.Instance.PairSettings.Add(pair);
                // Cloud folder names are stored Base64-encoded through StringCodec and decoded
                // again when checked after the load.
                ProductSettings.Instance.PairSettings.Add(new PairSettings { Name = "Photos", LocalFolder = Path.Combine(profile.Root, "Photos"), CloudFolder = StringCodec.EncodeBase64("Photos"), AccountID = pair.AccountID });
                ProductSettings.Instance.LoggingOptions.LoggingLevel = LoggingLevel.Debug;
                ProductSettings.Instance.LoggingOptions.Path = Path.Combine(profile.Root, "logs");
                ProductSettings.Instance.CommonOptions.SyncPeriod = 120;
                ProductSettings.Instance.CommonOptions.SyncType = ManualAuto.manual;

                ProductSettings.Save();

                // Reads the saved accounts file as raw text. The secret and the proxy password
                // must not appear in it verbatim, although both read back unchanged further down.
                string accountsXml = File.ReadAllText(ProductSettings.AccountsSettingsFullPath);
                Assert.DoesNotContain("s3cr3t-value", accountsXml);
                Assert.DoesNotContain("proxy-pass", accountsXml);
                // From here on the values are read back through ProductSettings and compared with
                // what was set before Save.
                TestProfile.Reset();

                // The lookup uses the upper-case form of the ID, which must still resolve to the
                // saved account.
                var account = ProductSettings.RegisteredAccounts.GetById(s3.ID.ToUpperInvariant());
                var loaded = (S3Settings)account.Settings;
                // CloudType was never assigned on the object, yet it loads as AmazonS3.
                Assert.Equal(new object[] { "Work", "AKIDTEST", "s3cr3t-value", "http://127.0.0.1:9000", false, true, "bucket-one", CloudType.AmazonS3 },
                    new object[] { loaded.Name, loaded.AWSKey, loaded.AWSSecret, loaded.ServicePoint, loaded.UseSSL, loaded.IsGovCloudAccount, account.BucketName, loaded.CloudType });
                var proxy = ProductSettings.RegisteredAccounts.ProxySettings;
                // UseProxy was never assigned either, yet after the load it reads true alongside
                // the explicit fields.
                Assert.Equal(new object[] { true, false, "proxy.local", 3128, true, "bob", "proxy-pass", "corp" },
                    new object[] { proxy.UseProxy, proxy.UseDefault, proxy.Address, proxy.Port, proxy.UseAuthentication, proxy.User, proxy.Password, proxy.Domain });
                var settings = ProductSettings.Instance;
                // Pairs come back in the order they were added, and the default pair's cloud
                // folder decodes to DefaultSyncFolderName.
                Assert.Equal(new[] { ProductSettings.DefaultSyncFolderName, "Photos" }, settings.PairSettings.Select(p => StringCodec.DecodeBase64(p.CloudFolder)));
                Assert.Equal(new[] { pair.LocalFolder, Path.Combine(profile.Root, "Photos") }, settings.PairSettings.Select(p => p.LocalFolder));
                Assert.All(settings.PairSettings, p => Assert.Equal(pair.AccountID, p.AccountID));
                Assert.Equal(LoggingLevel.Debug, settings.LoggingOptions.LoggingLevel);
                Assert.Equal(Path.Combine(profile.Root, "logs"), settings.LoggingOptions.Path);
                Assert.Equal(120, settings.CommonOptions.SyncPeriod);
                Assert.Equal(ManualAuto.manual, settings.CommonOptions.SyncType);
            }
        }

        [Fact]
        public void CheckLocalPathRefusesMissingNestedAndTakenCloudFolderAndAcceptsAFreeFolder()
        {
            // Each CheckLocalPath call passes a first argument, the account ID, a local path and a
            // Base64 cloud name. The result is an error message, or an empty string when the path
            // is accepted.
            using (var profile = new TestProfile())
            {
                string accountId = Guid.NewGuid().ToString();
                string used = Directory.CreateDirectory(Path.Combine(profile.Root, "Used")).FullName;
                string nested = Directory.CreateDirectory(Path.Combine(used, "Inner")).FullName;
                string free = Directory.CreateDirectory(Path.Combine(profile.Root, "Free")).FullName;
                // One pair over Used makes both its subfolder and its cloud name count as taken
                // for this account.
                ProductSettings.Instance.PairSettings.Add(new PairSettings { Name = "Used", LocalFolder = used, CloudFolder = StringCodec.EncodeBase64("Used"), AccountID = new Guid(accountId) });

                // A missing folder is refused, and the message shows the path with a directory
                // separator appended.
                Assert.Equal(string.Format("Path '{0}' does not exist.", Path.Combine(profile.Root, "Missing") + Path.DirectorySeparatorChar),
                    ProductSettings.CheckLocalPath("", accountId, Path.Combine(profile.Root, "Missing"), StringCodec.EncodeBase64("New")));
                // A folder nested inside another pair's local folder is refused, and it too is
                // reported with a trailing separator.
                Assert.Equal(string.Format("You can't use '{0}' because it is already used for another pair.", nested + Path.DirectorySeparatorChar),
                    ProductSettings.CheckLocalPath("", accountId, nested, StringCodec.EncodeBase64("New")));
                // A free local folder still fails when the account already uses the cloud name.
                // The message shows the name decoded and the other pair's folder without a
                // trailing separator.
                Assert.Equal(string.Format("Cloud folder 'Used' is already used for another pair with local folder '{0}'.", used),
                    ProductSettings.CheckLocalPath("", accountId, free, StringCodec.EncodeBase64("Used")));
                Assert.Equal("", ProductSettings.CheckLocalPath("", accountId, free, StringCodec.EncodeBase64("New")));
                // With the used folder given as the first argument, the same folder and cloud name
                // are accepted.
                Assert.Equal("", ProductSettings.CheckLocalPath(used, accountId, used, StringCodec.EncodeBase64("Used")));
            }
        }
    }
}
