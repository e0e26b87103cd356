using System;
using System.IO;
using TorbeRo.Box.Engine;

namespace TorbeRo.Client.Command
{
    /// <summary>
    /// The results a queue item can have (the engine takes every one but Done as a failure).
    /// </summary>
    public static class CommandQueue
    {
        public enum QueueItemStatus
        {
            Done,
            Failed
        }
    }

    /// <summary>
    /// Carries out the engine's transfers one at a time, each within Enqueue on the caller's thread, and tells
    /// of each: its progress, then its result, then that the queue's state changed.
    /// </summary>
    public class CommandScheduler
    {
        private bool m_running;
        private EventHandler<QueueItemEventArgs> m_itemCompleted;
        private EventHandler<EventArgs> m_statusChanged;
        private EventHandler<TransferProgressEventArgs> m_itemProgress;

        internal void AddCommandStatusChanged(EventHandler<QueueItemEventArgs> handler)
        {
            m_itemCompleted += handler;
        }

        public void AddCommandStatusChanged(EventHandler<EventArgs> handler)
        {
            m_statusChanged += handler;
        }

        public void AddCommandStatusChanged(EventHandler<TransferProgressEventArgs> handler)
        {
            m_itemProgress += handler;
        }

        public bool IsRunning()
        {
            return m_running;
        }

        /// <summary>
        /// Nothing waits in the queue (each item is done within Enqueue), so there is nothing to stop.
        /// </summary>
        public void Stop()
        {
        }

        /// <summary>
        /// Drops what waits in the queue (nothing, see Stop); the scheduler stays usable.
        /// </summary>
        public void Restart()
        {
        }

        /// <summary>
        /// Download/Doubleload: a cloud item into a local folder; Upload: a local item into a cloud folder (a folder
        /// is created there); UploadMarker: an empty object stamped with item.GetAccessTime(), named after the last
        /// segment of item.StoragePath like every copy; DeleteFromCloud / DeleteFromLocal (target null): the item,
        /// locally to the Recycle Bin when SyncManager.DeleteToTrash; Nothing: only reported. A failure is logged
        /// and reported as the item's status, or thrown when nobody listens for the items' results (the engine's
        /// marker helpers).
        /// </summary>
        public void Enqueue(SyncRequest item, StorageFolder target, SyncOperation operation)
        {
            CommandQueue.QueueItemStatus status = CommandQueue.QueueItemStatus.Failed;
            m_running = true;
            try
            {
                m_itemProgress?.Invoke(this, new TransferProgressEventArgs(new TransferProgress(item, operation, 0, 0, 0, 0, 0, "")));
                Perform(item, target, operation);
                status = CommandQueue.QueueItemStatus.Done;
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("{0} of {1} failed: {2}", operation, item == null ? "" : item.GetFullPath(), ex);
                if (m_itemCompleted == null)
                    throw;
            }
            finally
            {
                m_running = false;
            }
            m_itemCompleted?.Invoke(this, new QueueItemEventArgs(new QueueItemStatusInfo(item, operation, status)));
            m_statusChanged?.Invoke(this, EventArgs.Empty);
        }

        private static void Perform(SyncRequest item, StorageFolder target, SyncOperation operation)
        {
            switch (operation)
            {
                case SyncOperation.Download:
                case SyncOperation.Doubleload:
                case SyncOperation.Upload:
                    string name = Name(item);
                    StorageFile file = item.GetItem() as StorageFile;
                    if (file == null)
                    {
                        target.CreateFolder(name);
                        break;
                    }
                    using (Stream content = file.OpenRead())
                    {
                        target.CreateFile(name, content, item.GetOriginalModifiedTime(), DateTime.MinValue);
                    }
                    break;
                case SyncOperation.UploadMarker:
                    target.CreateFile(Name(item), new MemoryStream(), DateTime.MinValue, item.GetAccessTime());
                    break;
                case SyncOperation.DeleteFromCloud:
                    item.GetItem().Delete(false);
                    break;
                case SyncOperation.DeleteFromLocal:
                    item.GetItem().Delete(SyncManager.DeleteToTrash);
                    break;
            }
        }

        private static string Name(SyncRequest item)
        {
            return item.StoragePath.Substring(item.StoragePath.LastIndexOfAny(new[] { '/', '\\' }) + 1);
        }
    }
}
