using System;

namespace TorbeRo.Client
{
    /// <summary>
    /// Lets a caller cancel a long storage request (e.g. TestConnection) that it started on another thread.
    /// </summary>
    public abstract class SyncToken
    {
        public abstract bool IsCancelled { get; }

        public void ThrowIfCancelled()
        {
            if (IsCancelled)
                throw new OperationCanceledException();
        }
    }

    /// <summary>
    /// A token that is never cancelled.
    /// </summary>
    public class DefaultSyncToken : SyncToken
    {
        public override bool IsCancelled
        {
            get { return false; }
        }
    }
}
