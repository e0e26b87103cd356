/*
 * Keeps the log folder, level and maximum file size in static fields, and rebuilds a single
 * log4net rolling file appender each time one of them changes. Each setter stores its value under
 * a shared lock and then calls Configure. Configure removes and closes any existing appender, adds
 * a new one only when a folder is set and the level is not NoLog, and then sets the root level.
 * Nothing is written to a file until SetLogPath has been given a folder. The same path logic also
 * feeds the support report and the zip of log files.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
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
public static class Diagnostics
{
    private static readonly object s_sync = new object();
    private static RollingFileAppender s_appender;
    private static string s_folder;
    /// <summary>
    /// Default until SetLogLevel runs; GetReport shows this value even before Configure has ever
    /// run.
    /// </summary>
    private static LoggingLevel s_level = LoggingLevel.Warning;
    /// <summary>
    /// Passed to log4net as "&lt;n&gt;MB", so the default 10 becomes "10MB" and a file rolls over
    /// once it passes that size.
    /// </summary>
    private static int s_maxFileSizeMegabytes = 10;

    public static void SetMaxFileSize(int megabytes)
    {
        // The lock stops two setters from rebuilding the appender at the same time. GetLogFilePath
        // and GetReport read the fields without taking it.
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

    public static string GetLogFilePath()
    {
        // With no folder set, this falls back to the path of default LoggingOptions. That lets the
        // report and ZipLogFiles name a file even before logging is configured. Configure uses the
        // same name for the appender.
        return Path.Combine(string.IsNullOrEmpty(s_folder) ? new LoggingOptions().Path : s_folder, ProductSettings.ProductName + ".log");
    }

    /// <summary>
    /// The report the Diagnostic dialog shows: product, system, settings folder, log file and level, sync folders.
    /// This build keeps no request counters, so <paramref name="showRequestCounters"/> adds nothing.
    /// </summary>
    public static string GetReport(bool showRequestCounters)
    {
        var report = new StringBuilder();
        report.AppendLine("Product: " + ProductSettings.ProductName + " " + typeof(Diagnostics).Assembly.GetName().Version);
        report.AppendLine("Operating system: " + Environment.OSVersion + (Environment.Is64BitOperatingSystem ? ", 64-bit" : ", 32-bit"));
        report.AppendLine("Runtime: " + Environment.Version);
        report.AppendLine("Settings folder: " + ProductSettings.LocalUserSettingsFolder);
        report.AppendLine("Log file: " + GetLogFilePath());
        report.AppendLine("Logging level: " + s_level);
        report.AppendLine("Sync folders: " + ProductSettings.Instance.PairSettings.Count);
        foreach (PairSettings pair in ProductSettings.Instance.PairSettings)
            report.AppendLine("  " + pair.Name + ": " + pair.LocalFolder + (pair.Active ? "" : " (disabled)"));
        return report.ToString();
    }

    /// <summary>
    /// Writes what the log holds to its file, before the file is opened or zipped. The callers pass NoLog: nothing
    /// is added to the log.
    /// </summary>
    public static void FlushLog(LoggingLevel level)
    {
        // Waits up to 5000 ms for buffered appenders to write out; the level argument is not read.
        LogManager.Flush(5000);
    }

    /// <summary>
    /// Writes the log file and its rolled-over backups into the zip file <paramref name="zipFile"/> (replaced).
    /// </summary>
    public static void ZipLogFiles(string zipFile)
    {
        FlushLog(LoggingLevel.NoLog);
        string logFile = GetLogFilePath();
        // FileMode.Create replaces any existing zip. The archive is created before the folder
        // check, so a missing log folder still leaves an empty zip behind.
        using (var zip = new ZipArchive(new FileStream(zipFile, FileMode.Create), ZipArchiveMode.Create))
        {
            if (!Directory.Exists(Path.GetDirectoryName(logFile)))
                return;
            // The pattern "<name>.log*" matches the current file and its size backups such as
            // "<name>.log.1".
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(logFile), Path.GetFileName(logFile) + "*"))
            {
                // Sharing ReadWrite and Delete lets the file be copied while the appender is still
                // writing to it or rolling it over.
                using (var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                using (Stream entry = zip.CreateEntry(Path.GetFileName(file)).Open())
                    source.CopyTo(entry);
            }
        }
    }

    private static void Configure()
    {
        var hierarchy = (Hierarchy)LogManager.GetRepository(typeof(Diagnostics).Assembly);
        // The old appender is detached and closed before a new one is made, so two appenders never
        // write the same file.
        if (s_appender != null)
        {
            hierarchy.Root.RemoveAppender(s_appender);
            s_appender.Close();
            s_appender = null;
        }
        // With NoLog or no folder, no appender is added, but the root level below is still set.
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
        // NoLog maps to Off here, so logging stops even though no appender remains.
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
            // NoLog, and any value not listed above, turns logging off.
            default: return Level.Off;
        }
    }
}
