/*
 * A static front for one shared logger: each method passes its text, exception, or format and
 * arguments straight to the same ILog at the level its name gives, so callers need no logger of
 * their own.
 */
using System;
using log4net;

/// <summary>
/// The program's log (engine and tray app), written through log4net; Diagnostics says where and how much.
/// </summary>
public static class Log
{
    /// <summary>
    /// Created once, on the class's first use; every message carries this one logger name,
    /// whichever class calls.
    /// </summary>
    private static readonly ILog s_log = LogManager.GetLogger(typeof(Log));

    /// <summary>
    /// Returns the shared logger itself, for levels and overloads the wrappers here lack, such as
    /// Fatal or DebugFormat.
    /// </summary>
    public static ILog GetLogger()
    {
        return s_log;
    }

    public static void Debug(string message)
    {
        s_log.Debug(message);
    }

    public static void Info(string message)
    {
        s_log.Info(message);
    }

    public static void Info(string message, Exception exception)
    {
        s_log.Info(message, exception);
    }

    public static void InfoFormat(string format, params object[] args)
    {
        s_log.InfoFormat(format, args);
    }

    public static void Warn(string message)
    {
        s_log.Warn(message);
    }

    public static void Warn(string message, Exception exception)
    {
        s_log.Warn(message, exception);
    }

    public static void WarnFormat(string format, params object[] args)
    {
        s_log.WarnFormat(format, args);
    }

    public static void Error(string message)
    {
        s_log.Error(message);
    }

    public static void Error(string message, Exception exception)
    {
        s_log.Error(message, exception);
    }

    public static void ErrorFormat(string format, params object[] args)
    {
        s_log.ErrorFormat(format, args);
    }
}
