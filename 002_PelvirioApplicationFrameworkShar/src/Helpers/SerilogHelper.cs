using System;
using System.IO;
using Serilog;
using Serilog.Core;

namespace Pelvirio.ApplicationFramework.Shared.Helpers
{
    /// <summary>
    /// The programs' shared logger. It writes nothing until InitLogger gives it a file under the logs
    /// folder (daily files, or a new one at 40 MB, kept 10 days).
    /// </summary>
    public static class SerilogHelper
    {
        public static ILogger ZENMETRALogger { get; private set; } = Logger.None;

        public static void InitLogger(string appName)
        {
            ZENMETRALogger = new LoggerConfiguration()
                .MinimumLevel.Debug()
                .WriteTo.File(Path.Combine(FilePathUtils.LogsFolder, appName + "-.log"),
                    fileSizeLimitBytes: 40 * 1024 * 1024,
                    shared: true,
                    rollingInterval: RollingInterval.Day,
                    rollOnFileSizeLimit: true,
                    retainedFileTimeLimit: TimeSpan.FromDays(10))
                .CreateLogger();
        }

        public static void CloseLogger()
        {
            (ZENMETRALogger as IDisposable)?.Dispose();
            ZENMETRALogger = Logger.None;
        }
    }
}
