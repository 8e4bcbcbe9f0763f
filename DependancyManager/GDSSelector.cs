using System;
using System.Net.Sockets;
using Pelvirio.ApplicationFramework.GDS;
using Pelvirio.ApplicationFramework.GDS.Sabre;
using Pelvirio.ApplicationFramework.GDS.Galileo;

namespace Pelvirio.ApplicationFramework.DependancyManager
{
    /// <summary>
    /// Hands every program its GDS connector: a new, registered instance for the GDS named, or for the
    /// one whose desktop host answers on this machine. One line per GDS in each method.
    /// </summary>
    public static class GDSSelector
    {
        /// <summary>
        /// The connector for a GDS name as the programs pass it (SABRE, GALILEO, AMADEUS)
        /// </summary>
        public static IGDS GetGDS(string gdsName)
        {
            switch (gdsName)
            {
                case "SABRE": return new GDSSabre().RegisterTransactions();
                case "GALILEO": return new GDSGalileo().RegisterTransactions();
                default: throw new NotSupportedException("No connector for GDS " + gdsName);
            }
        }

        /// <summary>
        /// The connector whose desktop host answers on this machine, reached as its comms code reaches it
        /// </summary>
        public static IGDS GetGDS()
        {
            if (Answers(GDS.Sabre.Comms.DesktopAPI.EndpointURL)) return GetGDS("SABRE");
            if (Registered("HostAccess.StructuredQuery")) return GetGDS("GALILEO");
            throw new InvalidOperationException("No GDS desktop host answers on this machine");
        }

        private static bool Registered(string progId)
        {
            try
            {
                return Type.GetTypeFromProgID(progId) != null;
            }
            catch (NotImplementedException)
            {
                return false; // a runtime without COM activation
            }
        }

        private static bool Answers(string url)
        {
            var uri = new Uri(url);
            using (var client = new TcpClient())
            {
                try
                {
                    return client.ConnectAsync(uri.Host, uri.Port).Wait(1000) && client.Connected;
                }
                catch (AggregateException)
                {
                    return false;
                }
            }
        }
    }
}
