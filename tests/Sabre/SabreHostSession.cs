using System;
using System.IO;
using Pelvirio.ApplicationFramework.DependancyManager;
using Pelvirio.ApplicationFramework.GDS;
using Pelvirio.ApplicationFramework.GDS.Sabre.Comms;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.Tests.Support;

namespace Pelvirio.Tests.Sabre
{
    /// <summary>
    /// The Sabre host stand-in started on one of the data folders under Sabre/Data, with the desktop link
    /// pointed at it; Connect gives the connector as 017 gets it, in web-services mode against the stand-in.
    /// </summary>
    public sealed class SabreHostSession : IDisposable
    {
        private readonly StandInServer _host;
        private IGDS _gds;

        public SabreHostSession(string dataFolder = "Agency")
        {
            CompanyWebApi.EnsureStarted();
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sabre", "Data", dataFolder);
            _host = new StandInServer("SabreHost", "--data \"" + data + "\"");
            DesktopAPI.EndpointURL = _host.BaseAddress + "desktop";
        }

        public string BaseAddress => _host.BaseAddress;

        public IGDS Connect(APICredentials credentials = null)
        {
            _gds = GDSSelector.GetGDS("SABRE");
            _gds.TurnOnWebServicesMode(credentials ?? Credentials());
            return _gds;
        }

        public APICredentials Credentials() =>
            new APICredentials { APIMainID = "A1B2", Username = "7001", Password = "WS-SECRET", WebServicesURLOverride = _host.BaseAddress };

        public void Dispose()
        {
            _gds?.CleanUpGDS();
            _host.Dispose();
        }
    }
}
