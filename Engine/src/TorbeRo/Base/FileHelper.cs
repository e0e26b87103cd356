using System.IO;

namespace TorbeRo.Base
{
    /// <summary>
    /// File operations of the import dialogs and the issue reporter.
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

    /// <summary>
    /// Reads another program's settings file while that program may have it open.
    /// </summary>
    public class SettingsFileStream : FileStream
    {
        public SettingsFileStream(string path, FileMode mode, FileAccess access)
            : base(path, mode, access, FileShare.ReadWrite | FileShare.Delete)
        {
        }
    }
}
