/*
 * Maps the storage tree onto S3 through the AWS SDK's AmazonS3Client, built once from the account
 * settings and the application's proxy. Paths split into a bucket and a key. A folder is the key
 * prefix ending in "/", so folder existence, listing and deletion all go through prefix listings.
 * Load fills a folder with existence only, and a file with its object metadata. That includes the
 * two tick values that Write stores, which become the file's original modification time and stamp.
 * List builds entries that already carry their state, so reading them makes no further requests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using TorbeRo.Client;
using TorbeRo.Client.Options;

namespace TorbeRo.S3Client
{
    /// <summary>
    /// An S3 account (Amazon's or any S3 endpoint). The root's folders are the buckets; a folder is a key
    /// prefix ("bucket/a/b" is every key under "a/b/", with an empty object "a/b/" when it was created empty).
    /// A file's source modification time and a marker's stamp travel as object metadata, in ticks.
    /// </summary>
    public class S3StorageClient : StorageClient
    {
        /// <summary>
        /// Both times travel as UTC ticks in invariant text. Write sets them and Load reads them
        /// back through Ticks.
        /// </summary>
        private const string ModifiedMetadata = "x-amz-meta-modified-ticks";
        private const string StampMetadata = "x-amz-meta-stamp-ticks";

        private readonly S3SettingsBase m_settings;
        private readonly AmazonS3Client m_client;

        public S3StorageClient(S3SettingsBase settings)
        {
            m_settings = settings;
            m_client = CreateClient(settings, new AmazonS3Config());
        }

        private static AmazonS3Client CreateClient(S3SettingsBase settings, AmazonS3Config config)
        {
            // Without a custom service point, the region is chosen: GovCloud only for an
            // S3Settings marked as a GovCloud account, otherwise US East 1.
            if (string.IsNullOrEmpty(settings.ServicePoint))
            {
                S3Settings s3 = settings as S3Settings;
                config.RegionEndpoint = s3 != null && s3.IsGovCloudAccount ? RegionEndpoint.USGovCloudWest1 : RegionEndpoint.USEast1;
            }
            else
            {
                config.ServiceURL = settings.ServicePoint.Contains("://") ? settings.ServicePoint
                    : (settings.UseSSL ? "https://" : "http://") + settings.ServicePoint;
                config.ForcePathStyle = true;
            }
            config.UseHttp = !settings.UseSSL;
            // The proxy is read once, when the client is built, so later proxy changes reach only
            // clients created afterwards. Only a WebProxy with an address is passed on.
            WebProxy proxy = AppContext.GetInstance().GetSettings().Proxy.GetWebProxy() as WebProxy;
            if (proxy != null && proxy.Address != null)
                config.SetWebProxy(proxy);
            return new AmazonS3Client(new BasicAWSCredentials(settings.AWSKey ?? "", settings.AWSSecret ?? ""), config);
        }

        /// <summary>
        /// Lists the buckets once, without the retries of other requests.
        /// </summary>
        public override void TestConnection(SyncToken token)
        {
            token.ThrowIfCancelled();
            // The test uses its own short-lived client with no retries, so a failure surfaces
            // after one attempt. The main client keeps the SDK's retry behaviour.
            AmazonS3Config config = new AmazonS3Config { MaxErrorRetry = 0 };
            try
            {
                using (AmazonS3Client client = CreateClient(m_settings, config))
                    client.ListBuckets();
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                // Cancellation passes through unwrapped. For an S3 error its own message is kept.
                // For anything else the innermost exception's message is used, such as a name
                // resolution failure.
                Exception cause = ex is AmazonS3Exception ? ex : ex.GetBaseException();
                // Names the endpoint in the message: the custom URL if one is set, otherwise the
                // region's system name, such as "us-east-1".
                string endpoint = config.ServiceURL ?? config.RegionEndpoint.SystemName;
                throw new IOException(string.Format("Cannot connect to the S3 service at {0}: {1}", endpoint, cause.Message), ex);
            }
            // Checked again so a cancel made while the request ran is still reported.
            token.ThrowIfCancelled();
        }

        protected internal override string Combine(string folderPath, string name)
        {
            return folderPath.Length == 0 ? name : folderPath + "/" + name;
        }

        protected internal override string TrimPath(string path)
        {
            // "/bkt/a/" becomes "bkt/a".
            return path.Trim('/');
        }

        private static void Split(string path, out string bucket, out string key)
        {
            // "bkt/a/b.txt" splits into "bkt" and "a/b.txt". "bkt" gives an empty key, meaning the
            // bucket itself.
            int separator = path.IndexOf('/');
            bucket = separator < 0 ? path : path.Substring(0, separator);
            key = separator < 0 ? "" : path.Substring(separator + 1);
        }

        private static string Prefix(string key)
        {
            // "a/b" gives "a/b/". An empty key gives "", which covers the whole bucket.
            return key.Length == 0 ? "" : key + "/";
        }

        private static bool IsNotFound(AmazonS3Exception ex)
        {
            return ex.StatusCode == HttpStatusCode.NotFound;
        }

        private static DateTime Ticks(string value)
        {
            long ticks;
            // Any value that does not parse as a long yields MinValue, which callers treat as
            // "none".
            return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks)
                ? new DateTime(ticks, DateTimeKind.Utc) : DateTime.MinValue;
        }

        protected internal override void Load(StorageEntry entry)
        {
            string bucket, key;
            Split(entry.Path, out bucket, out key);
            StorageFile file = entry as StorageFile;
            if (file == null)
            {
                bool exists = true;
                try
                {
                    // The root (empty bucket) always exists. A bucket's top level exists whenever
                    // the listing succeeds, even if the bucket is empty. A deeper folder exists
                    // only if at least one object has its prefix, and one key is enough to tell.
                    if (bucket.Length > 0)
                        exists = m_client.ListObjectsV2(new ListObjectsV2Request { BucketName = bucket, Prefix = Prefix(key), MaxKeys = 1 }).S3Objects.Count > 0 || key.Length == 0;
                }
                catch (AmazonS3Exception ex) when (IsNotFound(ex))
                {
                    // A 404, such as a missing bucket, means not existing. Other S3 errors
                    // propagate.
                    exists = false;
                }
                entry.SetState(exists, DateTime.MinValue, DateTime.MinValue);
                return;
            }
            Dictionary<string, StorageHeader> headers = new Dictionary<string, StorageHeader>(StringComparer.OrdinalIgnoreCase);
            try
            {
                GetObjectMetadataResponse response = m_client.GetObjectMetadata(bucket, key);
                // S3 has no creation time, so the last modification time also serves as Created.
                DateTime lastModified = response.LastModified.ToUniversalTime();
                // The headers are rebuilt from the metadata response in HTTP form, with
                // Last-Modified in RFC 1123 format. The user metadata is then added under its own
                // names.
                headers["Last-Modified"] = new StorageHeader("Last-Modified", lastModified.ToString("R", CultureInfo.InvariantCulture));
                headers["ETag"] = new StorageHeader("ETag", response.ETag);
                headers["Content-Length"] = new StorageHeader("Content-Length", response.ContentLength.ToString(CultureInfo.InvariantCulture));
                foreach (string name in response.Metadata.Keys)
                    headers[name] = new StorageHeader(name, response.Metadata[name]);
                file.SetState(true, lastModified, lastModified);
                file.SetFileState(headers, Ticks(response.Metadata[ModifiedMetadata]), Ticks(response.Metadata[StampMetadata]));
            }
            catch (AmazonS3Exception ex) when (IsNotFound(ex))
            {
                // A missing file still gets an empty header set and is marked fully loaded, so it
                // is not asked for again until Refresh.
                file.SetState(false, DateTime.MinValue, DateTime.MinValue);
                file.SetFileState(headers, DateTime.MinValue, DateTime.MinValue);
            }
        }

        protected internal override List<StorageEntry> List(StorageFolder folder, string filter, bool recursive)
        {
            List<StorageEntry> result = new List<StorageEntry>();
            string bucket, key;
            Split(folder.Path, out bucket, out key);
            if (bucket.Length == 0)
            {
                // At the root, buckets whose names start with filter are listed, with their
                // creation date as both times.
                foreach (S3Bucket item in m_client.ListBuckets().Buckets)
                {
                    if (!item.BucketName.StartsWith(filter, StringComparison.Ordinal))
                        continue;
                    StorageFolder child = new StorageFolder(this, item.BucketName);
                    child.SetState(true, item.CreationDate.ToUniversalTime(), item.CreationDate.ToUniversalTime());
                    result.Add(child);
                }
                return result;
            }
            string prefix = Prefix(key);
            HashSet<string> folders = new HashSet<string>();
            // Non-recursive listing uses "/" as delimiter, so subfolders arrive as common
            // prefixes. Recursive listing returns every key below, and folders are derived from
            // those keys.
            ListObjectsV2Request request = new ListObjectsV2Request { BucketName = bucket, Prefix = prefix + filter, Delimiter = recursive ? null : "/" };
            ListObjectsV2Response response;
            do
            {
                response = m_client.ListObjectsV2(request);
                // Common prefixes end with "/", which is cut off: "bkt" with "a/b/" gives the
                // folder "bkt/a/b".
                foreach (string common in response.CommonPrefixes)
                    AddFolder(result, folders, bucket, common.Substring(0, common.Length - 1), DateTime.MinValue);
                foreach (S3Object item in response.S3Objects)
                {
                    // The folder's own marker object is skipped.
                    if (item.Key == prefix)
                        continue;
                    // The loop below turns each "/" after the prefix into a folder. With prefix
                    // "a/" and key "a/b/c/d.txt" it adds "a/b" and then "a/b/c". The final
                    // character is left out, so a marker's trailing "/" is handled next, using
                    // this time.
                    DateTime lastModified = item.LastModified.ToUniversalTime();
                    // Folders that only show in their files' keys come before those files.
                    for (int i = item.Key.IndexOf('/', prefix.Length); i >= 0 && i < item.Key.Length - 1; i = item.Key.IndexOf('/', i + 1))
                        AddFolder(result, folders, bucket, item.Key.Substring(0, i), DateTime.MinValue);
                    if (item.Key.EndsWith("/", StringComparison.Ordinal))
                    {
                        AddFolder(result, folders, bucket, item.Key.Substring(0, item.Key.Length - 1), lastModified);
                        continue;
                    }
                    StorageFile file = new StorageFile(this, bucket + "/" + item.Key);
                    file.SetState(true, lastModified, lastModified);
                    result.Add(file);
                }
                // Paging continues with the continuation token until the response is no longer
                // truncated.
                request.ContinuationToken = response.NextContinuationToken;
            }
            while (response.IsTruncated);
            return result;
        }

        private void AddFolder(List<StorageEntry> result, HashSet<string> folders, string bucket, string key, DateTime lastModified)
        {
            // The set keeps a folder seen by several routes (common prefix, deeper key, marker)
            // from being added twice. The first sighting's time is the one kept.
            if (!folders.Add(key))
                return;
            StorageFolder folder = new StorageFolder(this, bucket + "/" + key);
            folder.SetState(true, lastModified, lastModified);
            result.Add(folder);
        }

        protected internal override Stream OpenRead(StorageFile file)
        {
            string bucket, key;
            Split(file.Path, out bucket, out key);
            // The returned stream reads the object's body directly from the response.
            return m_client.GetObject(bucket, key).ResponseStream;
        }

        protected internal override void Write(StorageFolder folder, string name, Stream content, DateTime modifiedUtc, DateTime stampUtc)
        {
            string bucket, key;
            Split(Combine(folder.Path, name), out bucket, out key);
            // The content stream is left open for the caller.
            PutObjectRequest request = new PutObjectRequest { BucketName = bucket, Key = key, InputStream = content, AutoCloseStream = false };
            if (modifiedUtc != DateTime.MinValue)
                request.Metadata[ModifiedMetadata] = modifiedUtc.ToUniversalTime().Ticks.ToString(CultureInfo.InvariantCulture);
            if (stampUtc != DateTime.MinValue)
                request.Metadata[StampMetadata] = stampUtc.ToUniversalTime().Ticks.ToString(CultureInfo.InvariantCulture);
            m_client.PutObject(request);
        }

        protected internal override void CreateFolder(StorageFolder folder, string name)
        {
            string bucket, key;
            Split(Combine(folder.Path, name), out bucket, out key);
            // Creating at the root makes a bucket. Anywhere else an empty "key/" marker object is
            // written, which is what lets an empty folder be listed and found by Load.
            if (key.Length == 0)
                m_client.PutBucket(bucket);
            else
                m_client.PutObject(new PutObjectRequest { BucketName = bucket, Key = key + "/", ContentBody = "" });
        }

        protected internal override void Delete(StorageEntry entry, bool toRecycleBin)
        {
            // A folder is removed by deleting everything listed below it, then the folder entry
            // itself, which is added last. Folder entries delete their "key/" marker, and files
            // delete their key.
            List<StorageEntry> entries = entry is StorageFolder ? List((StorageFolder)entry, "", true) : new List<StorageEntry>();
            entries.Add(entry);
            foreach (StorageEntry item in entries)
            {
                string bucket, key;
                Split(item.Path, out bucket, out key);
                m_client.DeleteObject(bucket, item is StorageFile ? key : Prefix(key));
            }
        }
    }
}
