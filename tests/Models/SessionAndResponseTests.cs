/*
 * Checks which office a session reports as the one worked in, with and without an emulated office.
 * Also checks how a cryptic response becomes text, from its screen lines or, after Clear, from its
 * raw reply.
 */
using System;
using System.Collections.Generic;
using Pelvirio.ApplicationFramework.Models.GDS;
using Pelvirio.ApplicationFramework.Models.GDS.Session;
using Xunit;

namespace Pelvirio.Tests.Models
{
    public class SessionAndResponseTests
    {
        [Fact]
        public void TheOfficeWorkedInIsTheEmulatedOneWhenThereIsOne()
        {
            // Galileo in a service bureau area reports QSB as the agency and the booking's office as emulated.
            var bureau = new SessionInfo { AgencyPCC = "QSB", EmulatePCC = "7XB2" };
            Assert.True(bureau.IsServiceBureau);
            Assert.Equal("7XB2", bureau.CurrentPCC);
            Assert.Equal("7XB2", bureau.PelvirioSOAID);

            // An empty emulated office counts as none, so both the current office and the SOA ID
            // fall back to the agency office.
            var home = new SessionInfo { AgencyPCC = "A1B2", EmulatePCC = string.Empty };
            Assert.False(home.IsServiceBureau);
            Assert.Equal("A1B2", home.CurrentPCC);
            Assert.Equal("A1B2", home.PelvirioSOAID);
        }

        [Fact]
        public void ACrypticResponseReadsAsItsScreenLines()
        {
            // The lines are added out of order, key 1 before key 0. ToString joins them by key, so
            // FIRST comes before SECOND.
            var response = new CrypticResponse { RawResponse = "<Screen/>", ResponseLines = new Dictionary<int, string> { { 1, "SECOND" }, { 0, "FIRST" } } };
            Assert.Equal("FIRST" + Environment.NewLine + "SECOND", response.ToString());

            // Clear removes the lines, so ToString then shows the raw text set on the next line.
            response.Clear();
            response.RawResponse = "NO MATCHING BOOKING FILES FOUND";
            Assert.Contains("NO MATCHING", response.ToString());
        }
    }
}
