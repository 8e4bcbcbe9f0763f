/*
 * Runs each decoder controller against the GDS from GDSSelector inside a host session. When the
 * licence is refused, the DecoderViewModel it returns shows a watermarked sample screen, and its
 * AuthResponse names the product code and ends with the office. The other paths through Run are
 * also covered: an availability with no flights, a history controller that throws, and a
 * last-response controller that skips the check. AssertSampleScreen holds the checks shared by
 * refused decoders.
 */
using System;
using System.Linq;
using DecoderSuite.Modules.Availability;
using DecoderSuite.Modules.History;
using DecoderSuite.Modules.Itinerary;
using DecoderSuite.Modules.LastResponse;
using DecoderSuite.Modules.Shopping;
using DecoderSuite.Modules.TimeTable;
using Pelvirio.ApplicationFramework.DependancyManager;
using Pelvirio.Tests.Galileo;
using Pelvirio.Tests.Sabre;
using Xunit;

namespace Pelvirio.Tests.DecoderSuite
{
    /// <summary>
    /// Each decoder as Window1 runs it: the GDS from GDSSelector (the Sabre desktop link pointed at
    /// the Sabre host stand-in; for the timetable, Galileo in web services mode against its
    /// stand-in), then the controller's Run. The company web API stand-in refuses every licence.
    /// </summary>
    public class DecoderControllerTests
    {
        [Fact]
        public void ARefusedItineraryShowsTheWatermarkedSampleAndTheRefusal()
        {
            using (new SabreHostSession())
            {
                var decoded = new ItineraryController().Run(GDSSelector.GetGDS());

                AssertSampleScreen(decoded, "Sample Itinerary");
                // Each decoder asks for its own product code, and the refusal quotes that code.
                Assert.Contains("'dsitindecoder1'", decoded.AuthResponse);
            }
        }

        [Fact]
        public void ARefusedAvailabilityReadsTheScreenFirstThenShowsItsSample()
        {
            using (new SabreHostSession("Availability"))
            {
                var controller = new AvailabilityController { NumPages = 2 };
                var decoded = controller.Run(GDSSelector.GetGDS());

                AssertSampleScreen(decoded, "Sample Availability");
                Assert.Contains("'dsavailabilitydecoder1'", decoded.AuthResponse);
            }
        }

        [Fact]
        public void AnAvailabilityWithNoFlightsEndsBeforeTheLicenceCheck()
        {
            using (new SabreHostSession())
            {
                // With the session's default data there are no availability flights to read, so
                // Run returns early. The result has no watermark, the capture message as its
                // AuthResponse and an empty html document as its 24-hour screen.
                var decoded = new AvailabilityController { NumPages = 1 }.Run(GDSSelector.GetGDS());

                Assert.False(decoded.WaterMark);
                Assert.StartsWith("Unable to capture any Availability information", decoded.AuthResponse);
                Assert.Equal("<html/>", decoded.ScreenHtml24);
            }
        }

        [Fact]
        public void ARefusedTimetableReadsTheAgentsTimetableScreenThenShowsItsSample()
        {
            using (var host = new GalileoHostSession())
            {
                // A timetable entry is sent to the host first so that there is a timetable screen
                // for the controller to read. host.Gds is used directly because this test runs on
                // the Galileo session in web services mode rather than on the GDS from
                // GDSSelector.
                host.Gds.HostTransactions.SendCrypticEntry("TTLHRJFK10MAR", true, false);
                var controller = new TimeTableController { NumPages = 1 };
                var decoded = controller.Run(host.Gds);

                // XQ1 is passed because the AuthResponse ends with the agency office of the
                // Galileo session, not the default office.
                AssertSampleScreen(decoded, "Sample Timetable", "XQ1");
                Assert.Contains("'dstimetabledecoder1'", decoded.AuthResponse);
            }
        }

        [Fact]
        public void ARefusedShoppingShowsItsSample()
        {
            using (new SabreHostSession("Shopping"))
            {
                var decoded = new ShoppingController { ExcludeCodeShare = true }.Run(GDSSelector.GetGDS());

                AssertSampleScreen(decoded, "Sample Shopping");
                Assert.Contains("'dsshoppingdecoder1'", decoded.AuthResponse);
            }
        }

        [Fact]
        public void ARefusedHistoryIsAnError()
        {
            using (new SabreHostSession())
            {
                // Unlike the other decoders, a refused history is not turned into a sample screen:
                // Run throws a plain Exception that names the office.
                var error = Assert.Throws<Exception>(() => new HistoryController().Run(GDSSelector.GetGDS()));

                Assert.Equal("History Decoder not authorised for A1B2", error.Message);
            }
        }

        [Fact]
        public void TheLastResponseIsRenderedWholeWithoutALicenceCheck()
        {
            using (new SabreHostSession("Shopping"))
            {
                var controller = new LastRespController();
                var decoded = controller.Run(GDSSelector.GetGDS());

                // LatestVersion stays null because no licence check runs for the last response.
                Assert.Null(controller.LatestVersion);
                Assert.Empty(decoded.ErrorMessages);
                Assert.StartsWith("<html>", decoded.ScreenHtml);
                Assert.EndsWith("</table></body></html>", decoded.ScreenHtml);
                Assert.Contains(">CURRENT ITINERARY</pre>", decoded.ScreenHtml);
                // The fare is read from the second-last split element, so one more element follows
                // it after the final CRLF.
                var lines = decoded.ScreenText.Split(new[] { "\r\n" }, StringSplitOptions.None);
                Assert.Equal("CURRENT ITINERARY", lines.First());
                Assert.Equal("GBP1150.00", lines[lines.Length - 2]);
                Assert.Equal(decoded.ScreenText, decoded.ScreenText24);
            }
        }

        /// <summary>
        /// office defaults to the Sabre session's office; only the timetable test, which runs on
        /// Galileo, passes its own.
        /// </summary>
        private static void AssertSampleScreen(global::DecoderSuite.DecoderViewModel decoded, string title, string office = "A1B2")
        {
            Assert.True(decoded.WaterMark);
            // Data is null for a refused decoder, so no decoded booking data reaches the sample
            // screen.
            Assert.Null(decoded.Data);
            Assert.Contains(title, decoded.ScreenHtml);
            Assert.Contains(title, decoded.ScreenText);
            // Only the 12-hour screens are set: the 24-hour ones fall back to them.
            Assert.Equal(decoded.ScreenHtml, decoded.ScreenHtml24);
            Assert.Equal(decoded.ScreenText, decoded.ScreenText24);
            Assert.StartsWith("Not authorised", decoded.AuthResponse);
            // The AuthResponse starts with the refusal and ends with a newline followed by the
            // office, the same office that the history error names.
            Assert.EndsWith(Environment.NewLine + office, decoded.AuthResponse);
        }
    }
}
