using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

/// <summary>
/// Lock held while a settings file is written, across threads and processes: a byte-range lock on
/// "&lt;file&gt;.lock" beside the file.
/// </summary>
public static class FileLock
{
    private const int TimeoutMilliseconds = 10000;
    /// <summary>
    /// Keys ignore case, so two spellings of one path share a single lock.
    /// </summary>
    private static readonly Dictionary<string, FileStream> s_locks = new Dictionary<string, FileStream>(StringComparer.OrdinalIgnoreCase);

    public static void Lock(string fileName)
    {
        string lockName = Path.GetFullPath(fileName) + ".lock";
        Directory.CreateDirectory(Path.GetDirectoryName(lockName));
        DateTime giveUp = DateTime.UtcNow.AddMilliseconds(TimeoutMilliseconds);
        while (true)
        {
            lock (s_locks)
            {
                // A thread of this process whose name is already held waits here like anyone else.
                // The lock is not re-entrant, and a second Lock from the holder times out.
                if (!s_locks.ContainsKey(lockName))
                {
                    var stream = new FileStream(lockName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                    try
                    {
                        // Throws IOException while another process holds the byte; the stream is
                        // then closed and the loop tries again.
                        stream.Lock(0, 1);
                        s_locks[lockName] = stream;
                        return;
                    }
                    catch (IOException)
                    {
                        stream.Dispose();
                    }
                }
            }
            if (DateTime.UtcNow > giveUp)
                throw new TimeoutException("The file is locked: " + fileName);
            Thread.Sleep(50);
        }
    }

    public static void Unlock(string fileName)
    {
        string lockName = Path.GetFullPath(fileName) + ".lock";
        lock (s_locks)
        {
            FileStream stream;
            // Unlocking a name that is not held does nothing.
            if (s_locks.TryGetValue(lockName, out stream))
            {
                s_locks.Remove(lockName);
                stream.Unlock(0, 1);
                stream.Dispose();
            }
        }
    }
}
