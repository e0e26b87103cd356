using System;
using System.IO;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using TorbeRo.Base;
using TorbeRo.Box.Engine;

/// <summary>
/// Where the log is written and how much: a rolling log file in the folder of the logging options.
/// </summary>
public static class Diagnostics2
{
    private static readonly object s_sync = new object();
    private static RollingFileAppender s_appender;
    private static string s_folder;
    private static LoggingLevel s_level = LoggingLevel.Warning;
    private static int s_maxFileSizeMegabytes = 10;

    public static void SetMaxFileSize(int megabytes)
    {
        lock (s_sync)
        {
            s_maxFileSizeMegabytes = megabytes;
            Configure();
        }
    }

    public static void SetLogPath(string folder)
    {
        lock (s_sync)
        {
            s_folder = folder;
            Configure();
        }
    }

    public static void SetLogLevel(LoggingLevel level)
    {
        lock (s_sync)
        {
            s_level = level;
            Configure();
        }
    }

    public static LoggingLevel GetLogLevel()
    {
        return s_level;
    }

    public static string GetLogFilePath()
    {
        return Path.Combine(string.IsNullOrEmpty(s_folder) ? new LoggingOptions().Path : s_folder, ProductSettings.ProductName + ".log");
    }

    private static void Configure()
    {
        var hierarchy = (Hierarchy)LogManager.GetRepository(typeof(Diagnostics2).Assembly);
        if (s_appender != null)
        {
            hierarchy.Root.RemoveAppender(s_appender);
            s_appender.Close();
            s_appender = null;
        }
        if (s_level != LoggingLevel.NoLog && !string.IsNullOrEmpty(s_folder))
        {
            Directory.CreateDirectory(s_folder);
            var layout = new PatternLayout("%date [%thread] %-5level %message%newline%exception");
            layout.ActivateOptions();
            s_appender = new RollingFileAppender
            {
                File = GetLogFilePath(),
                AppendToFile = true,
                RollingStyle = RollingFileAppender.RollingMode.Size,
                MaximumFileSize = s_maxFileSizeMegabytes + "MB",
                MaxSizeRollBackups = 5,
                StaticLogFileName = true,
                LockingModel = new FileAppender.MinimalLock(),
                Layout = layout
            };
            s_appender.ActivateOptions();
            hierarchy.Root.AddAppender(s_appender);
        }
        hierarchy.Root.Level = ToLog4NetLevel(s_level);
        hierarchy.Configured = true;
        hierarchy.RaiseConfigurationChanged(EventArgs.Empty);
    }

    private static Level ToLog4NetLevel(LoggingLevel level)
    {
        switch (level)
        {
            case LoggingLevel.Fatal: return Level.Fatal;
            case LoggingLevel.Error: return Level.Error;
            case LoggingLevel.Warning: return Level.Warn;
            case LoggingLevel.Info: return Level.Info;
            case LoggingLevel.Debug: return Level.Debug;
            default: return Level.Off;
        }
    }
}
