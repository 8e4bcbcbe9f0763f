using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using LorviNix.Models;
using LorviNix.ViewModels;
using Pelvirio.ApplicationFramework.DependancyManager;
using Pelvirio.Tests.Sabre;

namespace Pelvirio.Tests.LorviNix
{
    /// <summary>
    /// LorviNix started as its App starts it (model, view model, the model's redraw events), without
    /// the window, on the agent's desktop of the Sabre host stand-in with booking QWERTY open and the
    /// company web API stand-in serving its configuration. Settings and saved files go to a folder of
    /// their own, removed on Dispose.
    /// </summary>
    public sealed class LorviNixSession : IDisposable
    {
        private readonly SabreHostSession _host = new SabreHostSession();
        private readonly string _previousDirectory = Environment.CurrentDirectory;

        public ItineraryGenerateOptions Model { get; }
        public ItineraryGenerateViewModel ViewModel { get; }
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "LorviNixTest" + Guid.NewGuid().ToString("N"));

        public LorviNixSession(string locator = "QWERTY")
        {
            Directory.CreateDirectory(Folder);
            Environment.CurrentDirectory = Folder;
            GDSSelector.GetGDS().BookingFileTransactions.RetrieveSpecificBookingFile(locator, false, false, null);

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

        public void Dispose()
        {
            Environment.CurrentDirectory = _previousDirectory;
            _host.Dispose();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
