namespace TorbeRo.Client.Options
{
    /// <summary>
    /// The local disk as a storage.
    /// </summary>
    public class PhysicalFileSettings : Settings
    {
    }

    /// <summary>
    /// An FTP account, as far as the settings file knows it.
    /// </summary>
    public class FtpSettings : Settings
    {
    }
}
