/*
 * Gives a flight a list of booking classes under AvailClasses and decodes them. The list is
 * replaced by numbered AvailClasses0, AvailClasses1 and so on, each holding a cabin name, with the
 * highest cabin first and one entry per cabin. The company web API is started before the decoding
 * runs.
 */
using System;
using System.Collections.Generic;
using Pelvirio.ApplicationFramework.GDS.Helpers;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.Tests.Support;
using Xunit;

namespace Pelvirio.Tests.GDS
{
    public class AvailabilityClassesHelperTests
    {
        [Fact]
        public void BookingClassesBecomeCabinNamesFromHighestToLowest()
        {
            CompanyWebApi.EnsureStarted();
            var flight = new Flight { Vendor = new Vendor { Code = "AA" }, FlightNumber = "100", StartPoint = "JFK", EndPoint = "LHR", StartDateTime = new DateTime(2027, 3, 10, 18, 0, 0), OrigNumber = 1 };
            // Y and M both decode to Economy yet produce one entry, and F and J come first and
            // second although they are listed later: Y, J, M, F gives First, Business, Economy.
            flight.CustomProperties["AvailClasses"] = new List<string> { "Y", "J", "M", "F" };

            AvailabilityClassesHelper.DecodeAvailabilityClassesExtended(new List<Flight> { flight });

            Assert.Equal("First", flight.CustomProperties["AvailClasses0"]);
            Assert.Equal("Business", flight.CustomProperties["AvailClasses1"]);
            Assert.Equal("Economy", flight.CustomProperties["AvailClasses2"]);
            Assert.False(flight.CustomProperties.ContainsKey("AvailClasses3"));
            Assert.False(flight.CustomProperties.ContainsKey("AvailClasses"));
        }
    }
}
