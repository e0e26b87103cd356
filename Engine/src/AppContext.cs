/*
 * Holds one ClientSettings object for the whole process. GetSettings hands out that same object
 * each time, so advanced options or proxy settings changed by one caller are seen by every later
 * caller.
 */
using TorbeRo.Client;

/// <summary>
/// Process-wide settings of the storage client library.
/// </summary>
public class AppContext
{
    /// <summary>
    /// Created when the type is first used, so GetInstance never returns null.
    /// </summary>
    private static readonly AppContext s_instance = new AppContext();
    private readonly ClientSettings m_settings = new ClientSettings();

    public static AppContext GetInstance()
    {
        return s_instance;
    }

    public ClientSettings GetSettings()
    {
        return m_settings;
    }

    public class ClientSettings
    {
        public AdvancedOptions AdvancedOptions { get; } = new AdvancedOptions();
        public ProxyConfiguration Proxy { get; } = new ProxyConfiguration();
    }

    public class AdvancedOptions
    {
        public bool ChunkTransparency { get; set; }
    }
}
