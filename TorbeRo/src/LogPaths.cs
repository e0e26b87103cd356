using System;
using System.IO;
using TorbeRo.Box.Engine;

/// <summary>
/// Temporary files of the issue report: the zipped logs, in a folder of their own under the temp folder.
/// </summary>
public static class LogPaths
{
    public static string CreateSendLogsFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), ProductSettings.ProductName, "SendLogs");
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>
    /// Creates an empty file named after <paramref name="fileName"/> in <paramref name="folder"/>, unique so that two
    /// reports never share one, and returns its path.
    /// </summary>
    public static string CreateTempFile(string folder, string fileName)
    {
        string path = Path.Combine(folder, Guid.NewGuid().ToString("N") + "-" + fileName);
        File.Create(path).Dispose();
        return path;
    }
}
