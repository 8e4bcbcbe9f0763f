using System;
using System.Linq;
using Pelvirio.ApplicationFramework.DependancyManager;
using Xunit;

namespace Pelvirio.Tests.Amadeus
{
    /// <summary>
    /// The Amadeus connector as the programs get it from GDSSelector, against the stand-in of the agent's
    /// desktop hub (and of Amadeus web services for 017), holding the bookings and screens of Amadeus/Data.
    /// </summary>
    public class AmadeusConnectorTests
    {
        [Fact]
        public void SessionInfoComesFromTheHubUserAndTheBookingOnScreen()
        {
            using (var hub = new AmadeusHubSession())
            {
                var gds = hub.Connect();
                Assert.Equal("AmadeusJALRATO", gds.GDSName);

                var info = gds.SessionTransactions.GetGDSSessionInfo();
                Assert.Equal("1A", info.HostGDS);
                Assert.Equal("LONPV2100", info.AgencyPCC);
                Assert.Equal("1234AA", info.UserID);
                Assert.Equal("JSMITH", info.UserAlias);
                Assert.Equal("ABC123", info.GenPNRInfo.RecordLocator);
                Assert.Equal("JANE", info.GenPNRInfo.ReceivedFrom);
                Assert.True(info.GenPNRInfo.TicketNumbersExist);
                Assert.Equal(new DateTime(2026, 12, 10, 9, 30, 0), info.GenPNRInfo.LastUpdated);
            }
        }
    }
}
