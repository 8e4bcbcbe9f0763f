using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using LorviNix.Commands;
using LorviNix.Models;
using LorviNix.ViewModels;
using Pelvirio.ApplicationFramework.DependancyManager;
using Pelvirio.ApplicationFramework.GDS;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Pelvirio.Tests.Sabre;

namespace Pelvirio.Tests.LorviNix
{
    /// <summary>
    /// LorviNix started as its App starts it (model, view model, the model's redraw events), without
    /// the window, on the agent's desktop of the Sabre host stand-in with booking QWERTY open and the
    /// company web API stand-in serving its configuration. The agent's saved settings are set aside
    /// for the session and put back on Dispose.
    /// </summary>
    public sealed class LorviNixSession : IDisposable
    {
        private readonly SabreHostSession _host = new SabreHostSession();
        private readonly string _settingsFile = Path.Combine(FilePathUtils.PelvirioFolderInDocuments, "ItinToXSettings.xml");
        private readonly byte[] _savedSettings;

        public ItineraryGenerateOptions Model { get; }
        public ItineraryGenerateViewModel ViewModel { get; }
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "LorviNixTest" + Guid.NewGuid().ToString("N"));

        /// <param name="prepare">changes made to the booking (and ended) before the program starts</param>
        public LorviNixSession(Action<IGDS> prepare = null)
        {
            Directory.CreateDirectory(Folder);
            Directory.CreateDirectory(FilePathUtils.PelvirioFolderInDocuments);
            if (File.Exists(_settingsFile))
            {
                _savedSettings = File.ReadAllBytes(_settingsFile);
                File.Delete(_settingsFile);
            }
            // Off the test's synchronisation context, as a program's start runs.
            Task.Run(() =>
            {
                var gds = GDSSelector.GetGDS();
                gds.BookingFileTransactions.RetrieveSpecificBookingFile("QWERTY", false, false, null);
                if (prepare == null) { return; }
                prepare(gds);
                gds.BookingFileTransactions.EndCurrentBookingFile(true, "AGENT", false);
                gds.BookingFileTransactions.RetrieveSpecificBookingFile("QWERTY", false, false, null);
            }).Wait();

            Model = new ItineraryGenerateOptions();
            ViewModel = new ItineraryGenerateViewModel(Model);
            Model.SelectDefaultTemplate += ViewModel.SelectDefaultTemplate;
            Model.SelectDefaultRemark += ViewModel.SelectDefaultRemark;
            Model.CallRedrawFinished += ViewModel.CallRedrawFinished;
            WaitUntilShown();
        }

        /// <summary>
        /// Waits for the refresh running in the background to end and the screen to be redrawn.
        /// </summary>
        public void WaitUntilShown()
        {
            var clock = Stopwatch.StartNew();
            while (ViewModel.ShowPleaseWait && clock.Elapsed < TimeSpan.FromSeconds(60)) { Thread.Sleep(50); }
        }

        /// <summary>
        /// The booking's general (or, with false, itinerary) remarks, read again from the host: Send
        /// ends the booking.
        /// </summary>
        public System.Collections.Generic.List<string> Remarks(bool general = true)
        {
            Model.gds.BookingFileTransactions.RetrieveSpecificBookingFile("QWERTY", false, false, null);
            return general ? Model.gds.RemarkTransactions.GetGeneralRemarks().ConvertAll(r => r.OrigData)
                : Model.gds.RemarkTransactions.GetItineraryRemarks().ConvertAll(r => r.OrigData);
        }

        public SendCommand Send => (SendCommand)ViewModel.SendCommand;

        /// <summary>
        /// Runs one of the steps that SendCommand.GenerateOutput takes behind the licence check.
        /// </summary>
        public object Behind(string step, params object[] arguments)
        {
            return typeof(SendCommand).GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Send, arguments);
        }

        /// <summary>
        /// Calls a member of one of LorviNix's internal utility classes (Utilities.EmailFunctions,
        /// Utilities.FileFunctions) as GenerateOutput does.
        /// </summary>
        public static object Utility(string className, string method, object target, params object[] arguments)
        {
            var type = typeof(SendCommand).Assembly.GetType("LorviNix.Utilities." + className);
            var flags = BindingFlags.NonPublic | (target == null ? BindingFlags.Static : BindingFlags.Instance);
            return type.GetMethod(method, flags).Invoke(target, arguments);
        }

        public object NewMailer()
        {
            var type = typeof(SendCommand).Assembly.GetType("LorviNix.Utilities.EmailFunctions");
            return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic, null,
                new object[] { Model, Send.PDFStream, Send.WordAttachmentFilePath, Send.ICSAttachments, Send.DataDictionary }, null);
        }

        public void Dispose()
        {
            _host.Dispose();
            if (_savedSettings != null) { File.WriteAllBytes(_settingsFile, _savedSettings); }
            else if (File.Exists(_settingsFile)) { File.Delete(_settingsFile); }
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
