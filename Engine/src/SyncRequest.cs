using System;
using TorbeRo.Client;

/// <summary>
/// One file or folder of a folder pair, on the disk or in the cloud: the unit the engine compares and the
/// queue transfers. StoragePath is its path below the pair's root ("sub\file" on the disk, "sub/file" in the cloud).
/// </summary>
public class SyncRequest
{
    private readonly StorageEntry m_item;
    private readonly object m_lock = new object();
    private DateTime m_accessTime = DateTime.MinValue;
    private DateTime? m_originalModified;

    public SyncRequest(StorageEntry item, int pairIndex)
    {
        m_item = item;
        PairIndex = pairIndex;
        IsIncluded = true;
    }

    public string StoragePath { get; set; }

    /// <summary>
    /// The index of the pair in SyncManager.PairStates.
    /// </summary>
    public int PairIndex { get; }

    /// <summary>
    /// False when the item goes with a folder that is deleted as well, so it needs no deletion of its own.
    /// </summary>
    public bool IsIncluded { get; set; }

    public StorageEntry GetItem()
    {
        return m_item;
    }

    public string GetFullPath()
    {
        return m_item.Path;
    }

    public string GetParentPath()
    {
        return m_item.ParentPath;
    }

    public bool IsFile()
    {
        return m_item is StorageFile;
    }

    public bool IsFolder()
    {
        return m_item is StorageFolder;
    }

    /// <summary>
    /// Modification time in UTC: the file system's on the disk, the server's in the cloud.
    /// </summary>
    public DateTime GetModifiedTime()
    {
        return m_item.LastModified;
    }

    public DateTime GetCreatedTime()
    {
        return m_item.Created;
    }

    /// <summary>
    /// The modification time of the file a cloud file was uploaded from (kept with it), read once; for a folder
    /// or a local file, GetModifiedTime().
    /// </summary>
    public DateTime GetOriginalModifiedTime()
    {
        lock (m_lock)
        {
            if (!m_originalModified.HasValue)
            {
                StorageFile file = m_item as StorageFile;
                m_originalModified = file != null ? file.GetOriginalModifiedTime() : m_item.LastModified;
            }
            return m_originalModified.Value;
        }
    }

    /// <summary>
    /// The time a marker upload stamps on the marker (see StorageFile.GetStamp()).
    /// </summary>
    public void SetAccessTime(DateTime value)
    {
        m_accessTime = value;
    }

    /// <summary>
    /// The time set by SetAccessTime, else the modification time.
    /// </summary>
    public DateTime GetAccessTime()
    {
        return m_accessTime == DateTime.MinValue ? GetModifiedTime() : m_accessTime.ToUniversalTime();
    }
}
