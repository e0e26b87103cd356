using System;
using System.Collections.Generic;
using System.IO;

namespace TorbeRo.Client
{
    /// <summary>
    /// One storage (an S3 account or the local disk) seen as a tree of folders and files under one root.
    /// Paths are full paths from the root: "bucket/folder/file" in the cloud, "C:\Sync\file" on the disk.
    /// </summary>
    public abstract class StorageClient
    {
        /// <summary>
        /// The root: the account's buckets in the cloud, the machine's absolute paths on the disk.
        /// </summary>
        public StorageFolder GetRoot()
        {
            return new StorageFolder(this, "");
        }

        /// <summary>
        /// The folder at a full path (with or without a trailing separator). With lazy the storage is asked
        /// nothing until a member needs it; otherwise its state is read now. A missing folder is no error.
        /// </summary>
        public StorageFolder GetFolder(string path, bool lazy)
        {
            StorageFolder folder = new StorageFolder(this, TrimPath(path));
            if (!lazy)
                folder.Exists();
            return folder;
        }

        /// <summary>
        /// The file at a full path; lazy as in GetFolder. A missing file is no error.
        /// </summary>
        public StorageFile GetFile(string path, bool lazy)
        {
            StorageFile file = new StorageFile(this, TrimPath(path));
            if (!lazy)
                file.Exists();
            return file;
        }

        /// <summary>
        /// Asks the storage for its root; throws with a readable message when it cannot be reached or refuses.
        /// </summary>
        public abstract void TestConnection(SyncToken token);

        /// <summary>
        /// The path of a child of the folder at folderPath.
        /// </summary>
        protected internal abstract string Combine(string folderPath, string name);

        protected internal abstract string TrimPath(string path);

        /// <summary>
        /// Reads the entry's state: existence and times, for a file also its headers and metadata.
        /// </summary>
        protected internal abstract void Load(StorageEntry entry);

        protected internal abstract List<StorageEntry> List(StorageFolder folder, string filter, bool recursive);

        protected internal abstract Stream OpenRead(StorageFile file);

        /// <summary>
        /// Writes a file into the folder; modifiedUtc (the source's modification time) and stampUtc (a marker's
        /// time) are kept with it where they are not MinValue.
        /// </summary>
        protected internal abstract void Write(StorageFolder folder, string name, Stream content, DateTime modifiedUtc, DateTime stampUtc);

        protected internal abstract void CreateFolder(StorageFolder folder, string name);

        protected internal abstract void Delete(StorageEntry entry, bool toRecycleBin);
    }

    /// <summary>
    /// A file or folder of a storage. Its state is read once, when first needed, and again after Refresh().
    /// </summary>
    public abstract class StorageEntry
    {
        private bool m_loaded;
        private bool m_exists;
        private DateTime m_lastModified;
        private DateTime m_created;

        protected StorageEntry(StorageClient client, string path)
        {
            Client = client;
            Path = path;
            int separator = path.LastIndexOfAny(new[] { '/', '\\' });
            Name = path.Substring(separator + 1);
            ParentPath = separator < 0 ? "" : path.Substring(0, separator);
        }

        public StorageClient Client { get; }

        /// <summary>
        /// The full path from the storage's root.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// The last segment of the path (a bucket's name at the cloud root).
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The full path of the folder that holds this entry, without a trailing separator.
        /// </summary>
        public string ParentPath { get; }

        /// <summary>
        /// Last modification in UTC: the server's time in the cloud, the file system's on the disk.
        /// </summary>
        public DateTime LastModified
        {
            get { EnsureLoaded(); return m_lastModified; }
        }

        public DateTime Created
        {
            get { EnsureLoaded(); return m_created; }
        }

        public bool Exists()
        {
            EnsureLoaded();
            return m_exists;
        }

        /// <summary>
        /// Forgets what was read, so the next member asks the storage again.
        /// </summary>
        public void Refresh()
        {
            m_loaded = false;
        }

        public void Delete(bool toRecycleBin)
        {
            Client.Delete(this, toRecycleBin);
            Refresh();
        }

        /// <summary>
        /// Sets the state that a listing or a request has read.
        /// </summary>
        protected internal void SetState(bool exists, DateTime lastModifiedUtc, DateTime createdUtc)
        {
            m_exists = exists;
            m_lastModified = lastModifiedUtc;
            m_created = createdUtc;
            m_loaded = true;
        }

        protected void EnsureLoaded()
        {
            if (!m_loaded)
                Client.Load(this);
        }
    }

    public class StorageFolder : StorageEntry
    {
        protected internal StorageFolder(StorageClient client, string path) : base(client, path)
        {
        }

        /// <summary>
        /// A folder below this one by a path of one or more segments.
        /// </summary>
        public StorageFolder GetFolder(string path, bool lazy = true)
        {
            return Client.GetFolder(Client.Combine(Path, Client.TrimPath(path)), lazy);
        }

        /// <summary>
        /// Every file and folder below this one, at any depth. Throws when the folder cannot be listed.
        /// </summary>
        public List<StorageEntry> ListRecursive(StorageListOptions options)
        {
            return Client.List(this, "", true);
        }

        /// <summary>
        /// The files and folders directly in this one whose names start with filter ("" for all); at the
        /// cloud root, the buckets.
        /// </summary>
        public StorageEntry[] List(string filter, StorageListOptions options)
        {
            return Client.List(this, filter ?? "", false).ToArray();
        }

        public void CreateFolder(string name)
        {
            Client.CreateFolder(this, name);
        }

        public void CreateFile(string name, Stream content, DateTime modifiedUtc, DateTime stampUtc)
        {
            Client.Write(this, name, content, modifiedUtc, stampUtc);
        }
    }

    public class StorageFile : StorageEntry
    {
        private Dictionary<string, StorageHeader> m_headers = new Dictionary<string, StorageHeader>(StringComparer.OrdinalIgnoreCase);
        private DateTime m_originalModified;
        private DateTime m_stamp;
        private bool m_fileLoaded;

        protected internal StorageFile(StorageClient client, string path) : base(client, path)
        {
        }

        /// <summary>
        /// The headers the storage answers for the file (e.g. "Last-Modified"); empty on the disk.
        /// </summary>
        public Dictionary<string, StorageHeader> Headers
        {
            get { EnsureFileLoaded(); return m_headers; }
        }

        /// <summary>
        /// The time stamped on the file when it was written as a marker, to the tick; MinValue when it has
        /// none or is missing. Throws when the storage cannot be asked.
        /// </summary>
        public DateTime GetStamp()
        {
            EnsureFileLoaded();
            return m_stamp;
        }

        /// <summary>
        /// The modification time of the file it was written from (kept with it in the cloud), else LastModified.
        /// </summary>
        public DateTime GetOriginalModifiedTime()
        {
            EnsureFileLoaded();
            return m_originalModified == DateTime.MinValue ? LastModified : m_originalModified;
        }

        public Stream OpenRead()
        {
            return Client.OpenRead(this);
        }

        protected internal void SetFileState(Dictionary<string, StorageHeader> headers, DateTime originalModifiedUtc, DateTime stampUtc)
        {
            m_headers = headers;
            m_originalModified = originalModifiedUtc;
            m_stamp = stampUtc;
            m_fileLoaded = true;
        }

        /// <summary>
        /// A listing may give the state without what is kept with the file (S3's metadata): that is read when first asked.
        /// </summary>
        private void EnsureFileLoaded()
        {
            EnsureLoaded();
            if (!m_fileLoaded)
                Client.Load(this);
        }
    }

    public class StorageHeader
    {
        public StorageHeader(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }

    /// <summary>
    /// Options of a listing; no option is used yet (callers pass null).
    /// </summary>
    public class StorageListOptions
    {
    }
}
