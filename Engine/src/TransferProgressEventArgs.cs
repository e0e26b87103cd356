/*
 * Event arguments that carry one TransferProgress snapshot, set once in the constructor and then
 * only read.
 */
using System;

public class TransferProgressEventArgs : EventArgs
{
    private TransferProgress m_progress;

    public TransferProgressEventArgs(TransferProgress progress)
    {
        SetProgress(progress);
    }

    public TransferProgress GetProgress()
    {
        return m_progress;
    }

    private void SetProgress(TransferProgress progress)
    {
        m_progress = progress;
    }
}
