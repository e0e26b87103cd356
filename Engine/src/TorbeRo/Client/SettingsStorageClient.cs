/*
 * Maps the storage tree onto the local file system. Paths stay in the engine's backslash form and
 * go through ToSystemPath only at the System.IO call. Every entry built by List gets its state
 * directly from the FileSystemInfo already in hand, so later property reads need no second disk
 * access. Load and List share SetState, which also marks files as fully loaded with no headers and
 * no stamp, because nothing else is kept with a file on disk. TestConnection only checks for
 * cancellation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualBasic.FileIO;
using TorbeRo.Client.Options;

namespace TorbeRo.Client
{
    /// <summary>
    /// The local disk (PhysicalFileSettings). Paths are absolute; a child's path is its folder's path, "\" and its
    /// name, the form the engine builds. Both separators are turned into the system's one only to reach the disk.
    /// </summary>
    public class SettingsStorageClient : StorageClient
    {
        public SettingsStorageClient(Settings settings)
        {
            Settings = settings;
        }

        public Settings Settings { get; }

        public override void TestConnection(SyncToken token)
        {
            token.ThrowIfCancelled();
        }

        protected internal override string Combine(string folderPath, string name)
        {
            // At the root the name becomes the whole path: "" and "C:" give "C:". "C:\Sync" and
            // "a.txt" give "C:\Sync\a.txt".
            return folderPath.Length == 0 ? name : folderPath + "\\" + name;
        }

        protected internal override string TrimPath(string path)
        {
            // "C:\Sync\" becomes "C:\Sync". A path made only of separators, such as "/", would
            // trim to empty, so it is returned as given.
            string trimmed = path.TrimEnd('\\', '/');
            return trimmed.Length == 0 ? path : trimmed;
        }

        private static string ToSystemPath(string path)
        {
            return path.Replace('\\', System.IO.Path.DirectorySeparatorChar).Replace('/', System.IO.Path.DirectorySeparatorChar);
        }

        protected internal override void Load(StorageEntry entry)
        {
            // The entry's kind decides which info class is used. A folder entry whose path is
            // really a file, or the reverse, reads as not existing.
            FileSystemInfo info = entry is StorageFolder
                ? (FileSystemInfo)new DirectoryInfo(ToSystemPath(entry.Path))
                : new FileInfo(ToSystemPath(entry.Path));
            SetState(entry, info);
        }

        private static void SetState(StorageEntry entry, FileSystemInfo info)
        {
            if (info.Exists)
                entry.SetState(true, info.LastWriteTimeUtc, info.CreationTimeUtc);
            else
                entry.SetState(false, DateTime.MinValue, DateTime.MinValue);
            // SetFileState also sets the file's loaded flag, so StorageFile will not call Load a
            // second time. With MinValue stored, GetStamp gives MinValue and
            // GetOriginalModifiedTime falls back to LastModified.
            StorageFile file = entry as StorageFile;
            if (file != null)
                file.SetFileState(new Dictionary<string, StorageHeader>(), DateTime.MinValue, DateTime.MinValue);
        }

        /// <summary>
        /// Lists a folder; recursively, each folder comes after everything in it.
        /// </summary>
        protected internal override List<StorageEntry> List(StorageFolder folder, string filter, bool recursive)
        {
            List<StorageEntry> result = new List<StorageEntry>();
            DirectoryInfo directory = new DirectoryInfo(ToSystemPath(folder.Path));
            // Appending "*" makes filter a name prefix, so "" lists everything. The filter applies
            // only at this level, because recursive calls pass "".
            List<FileSystemInfo> children = new List<FileSystemInfo>(directory.GetFileSystemInfos(filter + "*"));
            // An ordinal sort gives a fixed, culture-independent order; "B" comes before "a".
            children.Sort((x, y) => string.CompareOrdinal(x.Name, y.Name));
            foreach (FileSystemInfo info in children)
            {
                StorageEntry entry;
                if (info is DirectoryInfo)
                {
                    // In a recursive listing the subfolder's contents are added before the
                    // subfolder itself, which is added below. This is what puts each folder after
                    // its contents.
                    entry = new StorageFolder(this, Combine(folder.Path, info.Name));
                    if (recursive)
                        result.AddRange(List((StorageFolder)entry, "", true));
                }
                else
                {
                    entry = new StorageFile(this, Combine(folder.Path, info.Name));
                }
                SetState(entry, info);
                result.Add(entry);
            }
            return result;
        }

        protected internal override Stream OpenRead(StorageFile file)
        {
            return File.OpenRead(ToSystemPath(file.Path));
        }

        protected internal override void Write(StorageFolder folder, string name, Stream content, DateTime modifiedUtc, DateTime stampUtc)
        {
            // Missing parent folders are created first. File.Create overwrites an existing file.
            Directory.CreateDirectory(ToSystemPath(folder.Path));
            string path = ToSystemPath(Combine(folder.Path, name));
            using (FileStream stream = File.Create(path))
            {
                // Copying starts at the stream's current position. The stream is left open for the
                // caller.
                content.CopyTo(stream);
            }
            // The time is set after the content is written, since writing would change it.
            // stampUtc is not kept on disk.
            if (modifiedUtc != DateTime.MinValue)
                File.SetLastWriteTimeUtc(path, modifiedUtc);
        }

        protected internal override void CreateFolder(StorageFolder folder, string name)
        {
            Directory.CreateDirectory(ToSystemPath(Combine(folder.Path, name)));
        }

        /// <summary>
        /// Deletes a file or a folder with its contents, to the Recycle Bin if asked (Mono has none and deletes
        /// outright); a missing one is already deleted.
        /// </summary>
        protected internal override void Delete(StorageEntry entry, bool toRecycleBin)
        {
            string path = ToSystemPath(entry.Path);
            RecycleOption option = toRecycleBin ? RecycleOption.SendToRecycleBin : RecycleOption.DeletePermanently;
            // A folder is checked first. When neither a folder nor a file exists, nothing happens.
            if (Directory.Exists(path))
                FileSystem.DeleteDirectory(path, UIOption.OnlyErrorDialogs, option);
            else if (File.Exists(path))
                FileSystem.DeleteFile(path, UIOption.OnlyErrorDialogs, option);
        }
    }
}
