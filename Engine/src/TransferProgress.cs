/*
 * Snapshot of transfer progress for one sync request and operation: current, minimum and maximum
 * values, an item index and count, and a message.
 */
using TorbeRo.Box.Engine;

public class TransferProgress
{
    public SyncRequest Item;
    public SyncOperation Operation;
    public int CurrentValue;
    public int MaxValue;
    public int MinValue;
    public int ItemCount;
    public int ItemIndex;
    public string Message;

    public TransferProgress(SyncRequest item, SyncOperation operation, int currentValue, int maxValue, int minValue, int itemCount, int itemIndex, string message)
    {
        Item = item;
        Operation = operation;
        CurrentValue = currentValue;
        MaxValue = maxValue;
        MinValue = minValue;
        ItemCount = itemCount;
        ItemIndex = itemIndex;
        Message = message;
    }
}
