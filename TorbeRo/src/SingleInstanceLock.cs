using System;
using System.IO;

/// <summary>
/// Held while the program runs, so that a second start of it for the same user finds it taken:
/// a byte-range lock on a file named after the instance id in the temporary folder.
/// </summary>
public sealed class SingleInstanceLock : IDisposable
{
    private readonly FileStream m_stream;

    private SingleInstanceLock(FileStream stream)
    {
        m_stream = stream;
    }

    public static SingleInstanceLock Acquire(string id, out bool alreadyRunning)
    {
        foreach (char c in Path.GetInvalidFileNameChars())
            id = id.Replace(c, '_');
        var stream = new FileStream(Path.Combine(Path.GetTempPath(), id + ".lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
        try
        {
            stream.Lock(0, 1);
        }
        catch (IOException)
        {
            stream.Dispose();
            alreadyRunning = true;
            return new SingleInstanceLock(null);
        }
        alreadyRunning = false;
        return new SingleInstanceLock(stream);
    }

    public void Dispose()
    {
        if (m_stream == null) return;
        m_stream.Unlock(0, 1);
        m_stream.Dispose();
    }
}
