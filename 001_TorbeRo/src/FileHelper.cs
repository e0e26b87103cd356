using System.IO;

/// <summary>
/// File access of the tray app (here: the issue report's temporary zip).
/// </summary>
public static class FileHelper
{
    public static bool FileExists(string path)
    {
        return File.Exists(path);
    }

    public static byte[] ReadAllBytes(string path)
    {
        return File.ReadAllBytes(path);
    }

    public static void DeleteFile(string path)
    {
        File.Delete(path);
    }
}
