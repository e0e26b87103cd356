/*
 * Event arguments that carry one queue item's status; the item is set once in the constructor and
 * then only read.
 */
using System;

internal class QueueItemEventArgs : EventArgs
{
    private QueueItemStatusInfo m_item;

    public QueueItemEventArgs(QueueItemStatusInfo item)
    {
        SetItem(item);
    }

    public QueueItemStatusInfo GetItem()
    {
        return m_item;
    }

    private void SetItem(QueueItemStatusInfo item)
    {
        m_item = item;
    }
}
