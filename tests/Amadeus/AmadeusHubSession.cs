using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Pelvirio.ApplicationFramework.DependancyManager;
using Pelvirio.ApplicationFramework.GDS;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Comms;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.Tests.Support;

namespace Pelvirio.Tests.Amadeus
{
    /// <summary>
    /// The Amadeus stand-in (stubs/AmadeusHub) started on a copy of Amadeus/Data: on the desktop hub's own
    /// address (https://localhost:40544, its certificate made by make-cert.sh), or on a free port as the web
    /// services endpoint that 017's credentials are pointed at.
    /// </summary>
    public sealed class AmadeusHubSession : IDisposable
    {
        private readonly StandInServer _host;
        private readonly FileStream _hubPort;
        private IGDS _gds;

        public string DataFolder { get; }

        public AmadeusHubSession(bool webServices = false)
        {
            CompanyWebApi.EnsureStarted();
            DataFolder = Path.Combine(Path.GetTempPath(), "amadeus-" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Amadeus", "Data"), DataFolder);
            string arguments = "--data \"" + DataFolder + "\"";
            _hubPort = webServices ? null : HubPort();
            _host = webServices ? new StandInServer("AmadeusHub", arguments) : new StandInServer("AmadeusHub", arguments, "https", 40544);
            // The first asynchronous connect to "localhost" in a test process can outlast GDSSelector's
            // one-second probe, so it is made here first, as the probe makes it.
            using (var probe = new TcpClient())
            {
                probe.ConnectAsync("localhost", _host.Port).Wait();
            }
        }

        /// <summary>The connector as 001 and 015 get it: the GDS whose desktop host answers.</summary>
        public IGDS Connect() => _gds = GDSSelector.GetGDS();

        /// <summary>
        /// The connector as 017 gets it for "Amadeus" with web services on, 017's credentials and message
        /// versions; the web services address is pointed at the stand-in.
        /// </summary>
        public IGDS ConnectWebServices()
        {
            WebServicesAPI.WebServicesURL = _host.BaseAddress + "1ASIWPELPEL";
            _gds = GDSSelector.GetGDS("AMADEUS");
            _gds.TurnOnWebServicesMode(new APICredentials
            {
                APIMainID = "LONPV2100",
                Username = "WSPELPEL",
                Password = "WS-SECRET",
                AmadeusWSAP = "1ASIWPELPEL",
                WebServicesURLOverride = "https://nodeD3.production.webservices.amadeus.com/1ASIWPELPEL",
                AmadeusTransVers = new Dictionary<string, string>
                {
                    { "Air_FlightInfo", "FLIREQ_97_3_1A" }, { "MiniRule_GetFromRec", "TMRXRQ_18_1_1A" },
                    { "PNR_AddMultiElements", "PNRADD_21_1_1A" }, { "PNR_Retrieve", "PNRRET_21_1_1A" },
                    { "Queue_CountTotal", "QCSDRQ_19_1_1A" }, { "QueueMode_ProcessQueue", "QUEREQ_09_1_IA" },
                    { "Security_SignOut", "VLSSOQ_04_1_1A" }, { "Ticket_ProcessEDoc", "TATREQ_20_1_1A" },
                    { "Ticket_DisplayTST", "TTSTRQ_15_1_1A" }, { "Command_Cryptic", "HSFREQ_07_3_1A" }
                }
            });
            return _gds;
        }

        /// <summary>
        /// The hub's address is fixed, so test runs on one machine take turns with it: the lock is held
        /// until disposed. Holding it, make-cert.sh puts this checkout's CA into Mono's store (cert-sync
        /// drops the CAs of other checkouts, which sync theirs when their turn comes).
        /// </summary>
        public static FileStream HubPort()
        {
            var file = new FileStream(Path.Combine(Path.GetTempPath(), "pelvirio-amadeus-hub-40544.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            var deadline = DateTime.UtcNow.AddMinutes(5);
            while (true)
            {
                try
                {
                    file.Lock(0, 1);
                    using (var sync = Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(StandInServer.RepoRoot, "stubs", "AmadeusHub", "make-cert.sh") + "\"") { UseShellExecute = false }))
                    {
                        sync.WaitForExit();
                    }
                    return file;
                }
                catch (IOException) when (DateTime.UtcNow < deadline)
                {
                    Thread.Sleep(200);
                }
            }
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (var dir in Directory.GetDirectories(from)) Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        public void Dispose()
        {
            try
            {
                _gds?.CleanUpGDS();
            }
            finally
            {
                WebServicesAPI.WebServicesURL = null;
                _host.Dispose();
                _hubPort?.Dispose();
                Directory.Delete(DataFolder, true);
            }
        }
    }
}
