/*
 * Sets up a Galileo connector in web services mode against a local server that serves a private
 * copy of the test data folder, so each test can change bookings and queues freely. The
 * constructor copies the data, starts the server with the expected credentials, gets the GDS from
 * GDSSelector, points it at the server's XmlSelect address and initialises the booking. Dispose
 * works in reverse order: it cleans up the GDS, stops the server and deletes the copy.
 */
using System;
using System.IO;
using Pelvirio.ApplicationFramework.DependancyManager;
using Pelvirio.ApplicationFramework.GDS;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.Tests.Support;

namespace Pelvirio.Tests.Galileo
{
    /// <summary>
    /// The Galileo connector as the programs get it (GDSSelector, web services mode) against a Galileo
    /// host stand-in holding a fresh copy of tests/Galileo/Data; cleaned up and stopped when disposed.
    /// </summary>
    internal sealed class GalileoHostSession : IDisposable
    {
        public const string User = "GWSUSER", Password = "XMLSELECT1";
        private readonly StandInServer _server;

        public string Folder { get; }
        public IGDS Gds { get; }

        /// <summary>
        /// The connector sends password while the server is started with Password, so passing
        /// another value makes sign-on fail, which the wrong-password test relies on; sessioned
        /// goes into APICredentials as it stands.
        /// </summary>
        public GalileoHostSession(string password = Password, bool sessioned = true)
        {
            CompanyWebApi.EnsureStarted();
            // A new GUID for each session keeps the data copies of separate sessions apart.
            Folder = Path.Combine(Path.GetTempPath(), "galileo-" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(StandInServer.RepoRoot, "tests", "Galileo", "Data"), Folder);
            _server = new StandInServer("GalileoHost", $"--data \"{Folder}\" --user {User} --password {Password}");
            Gds = GDSSelector.GetGDS("GALILEO");
            Gds.TurnOnWebServicesMode(new APICredentials
            {
                Username = User,
                Password = password,
                APIMainID = "P7012345",
                Sessioned = sessioned,
                WebServicesURLOverride = _server.BaseAddress + "XmlSelect"
            });
            Gds.BookingFileTransactions.InitialiseGDSPNR();
        }

        /// <summary>
        /// Copies the files first and then recurses into subfolders; File.Copy throws if a target
        /// file exists, which the freshly made folder avoids.
        /// </summary>
        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from)) Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        public void Dispose()
        {
            Gds.CleanUpGDS();
            _server.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}
