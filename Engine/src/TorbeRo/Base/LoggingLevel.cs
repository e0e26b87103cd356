namespace TorbeRo.Base
{
    /// <summary>
    /// How much the program writes to its log, from nothing to everything.
    /// </summary>
    public enum LoggingLevel
    {
        NoLog,
        Fatal,
        Error,
        Warning,
        Info,
        Debug
    }
}
