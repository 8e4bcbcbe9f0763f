/*
 * Sends progress messages to three places: an on-screen list, a shared JSON file log, and the
 * error list used by the results e-mail. The file logger is built on first use and kept in a
 * static field.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using NorbeRel.Model;
using NorbeRel.ViewModel;
using NorbeRel.Views;
using Serilog;
using Serilog.Core;
using System;
using System.Collections.ObjectModel;
using System.IO;

namespace NorbeRel.Helpers
{
    internal class LogHelper
    {
        internal static Logger _ticketInspectorLogger;
        internal static Logger TicketInspectorLogger
        {
            get
            {
                if (_ticketInspectorLogger == null)
                {
                    // Rolled files older than ten days are deleted by the file sink.
                    TimeSpan logExpirationAge = new TimeSpan(10, 0, 0, 0);
                    // Logs roll daily and also when a file reaches 40 MB. shared: true lets more
                    // than one process write the same file.
                    _ticketInspectorLogger = new LoggerConfiguration()
                        .Enrich.WithThreadId()
                        .Enrich.WithThreadName()
                        .WriteTo.File(new Serilog.Formatting.Json.JsonFormatter(),
                                        Path.Combine(FilePathUtils.LogsFolder, "TicketInspectorLog-.json"),
                                        fileSizeLimitBytes: 40 * 1024 * 1024,
                                        shared: true,
                                        rollingInterval: RollingInterval.Day,
                                        rollOnFileSizeLimit: true,
                                        retainedFileTimeLimit: logExpirationAge
                                        ).CreateLogger();
                }
                return _ticketInspectorLogger;
            }
        }
        /// <summary>
        /// Bound to the UI, so items are only added on the dispatcher thread.
        /// </summary>
        internal static ObservableCollection<string> LogMessages { get; set; } = new ObservableCollection<string>();
        /// <summary>
        /// Writes to the on-screen list, to the file log, and, when isError is set, to the email
        /// error list. The "ERROR" prefix shows only when both isError and ex are set, but
        /// isError alone still counts the message as a reported error.
        /// </summary>
        internal static void AddToLog(ILogger logger, string message, bool isError = false, Exception ex = null)
        {
            DateTime timeNow = DateTime.Now;
            var logmessage = timeNow.ToString("G") + " - " + (((ex == null) || !isError) ? "Info : " : "** ERROR : ") + message;
            // The add is marshalled to the UI thread because AddToLog is called from background
            // work.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                LogMessages.Add(logmessage);
            });
            if (isError)
            {
                EmailDataModel.ErrorsReported.Add(message);
            }
            // The log level depends only on ex. An error without an exception is written at
            // Information level, though it is still counted as a reported error.
            if (ex == null)
            {
                logger.Information(message);
            }
            else
            {
                logger.Error(ex, message);
            }
        }

        internal static void CloseLogger()
        {
            TicketInspectorLogger.Dispose();
        }

    }
}
