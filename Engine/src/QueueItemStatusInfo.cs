/*
 * Mutable record that pairs a sync request with its operation and its current command-queue
 * status, for reporting queue changes.
 */
using TorbeRo.Box.Engine;

public class QueueItemStatusInfo
{
    public SyncRequest Item;
    public SyncOperation Operation;
    public TorbeRo.Client.Command.CommandQueue.QueueItemStatus Status;

    public QueueItemStatusInfo(SyncRequest item, SyncOperation operation, TorbeRo.Client.Command.CommandQueue.QueueItemStatus status)
    {
        Item = item;
        Operation = operation;
        Status = status;
    }
}
