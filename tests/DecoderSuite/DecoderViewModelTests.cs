/*
 * Reads booking or shopping data through the GDS from GDSSelector inside a Sabre host session and
 * places it in a DecoderViewModel's Data dictionary under the keys the agency's templates use. The
 * HTML and text templates come from Template. The view model renders its screens from Data and
 * those templates in 12-hour and 24-hour forms. The shopping test shows that rendered screens are
 * kept until Clear, so a change to the data only shows after Clear is called.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DecoderSuite;
using DecoderSuite.Classes;
using Pelvirio.ApplicationFramework.DependancyManager;
using Pelvirio.ApplicationFramework.Models.GDS.Session;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;
using Pelvirio.Tests.Sabre;
using Xunit;

namespace Pelvirio.Tests.DecoderSuite
{
    /// <summary>
    /// The decoders' screens as DecoderViewModel renders them from the agency's templates (served by
    /// the company web API stand-in) and the data the connector read from the Sabre host stand-in.
    /// </summary>
    public class DecoderViewModelTests
    {
        [Fact]
        public void TheItineraryTemplateRendersTheBookingIn12And24HourTime()
        {
            using (new SabreHostSession())
            {
                var gds = GDSSelector.GetGDS();
                // Each transaction below reads the booking retrieved here, so this call has to
                // come first.
                Assert.True(gds.BookingFileTransactions.RetrieveSpecificBookingFile("QWERTY", false, false, null));
                var session = gds.SessionTransactions.GetGDSSessionInfo();
                // flights is held in a variable because GetStoredFares takes the same list as
                // input besides its use as the Flights entry.
                var flights = gds.FlightTransactions.GetFlightsFromBookingFileDetailed();
                // TimeFormat "12" makes ScreenHtml and ScreenText the 12-hour forms, while
                // ScreenHtml24 and ScreenText24 show 24-hour times; for example, 9:30 PM becomes
                // 21:30 and 5:50 AM becomes 05:50.
                var decoded = new DecoderViewModel
                {
                    Data = new Dictionary<string, object>
                    {
                        { "GeneralInfo", gds.GeneralInfoTransactions.GetGeneralInfo() },
                        { "Passengers", gds.PassengerTransactions.GetPassengers() },
                        { "Flights", flights },
                        { "Hotels", gds.HotelTransactions.GetHotels() },
                        { "Cars", gds.CarTransactions.GetCars() },
                        { "Fares", gds.FareTransactions.GetStoredFares(flights) },
                        { "Remarks", gds.RemarkTransactions.GetItineraryRemarks() },
                        { "TimeFormat", "12" }
                    },
                    HTMLTemplate = Template(session, "dsitindecoder1", "HTML"),
                    TextTemplate = Template(session, "dsitindecoder1", "TEXT")
                };

                Assert.True(decoded.TimeFormatSelectorVisible);
                Assert.True(decoded.MarginEntryVisable);
                Assert.False(decoded.HideTextView);
                Assert.False(decoded.Default24HR);
                Assert.Contains("<h3>Itinerary QWERTY</h3>", decoded.ScreenHtml);
                Assert.Contains("<td>BA 11</td><td>Wed 10 Mar 2027</td><td>LHR</td><td>SIN</td><td>9:30 PM</td><td>5:50 AM</td>", decoded.ScreenHtml);
                Assert.Contains("<td>LHR</td><td>SIN</td><td>21:30</td><td>05:50</td>", decoded.ScreenHtml24);
                Assert.Contains("BA 11  10MAR  LHR-SIN  9:30 PM-5:50 AM  Y HK", decoded.ScreenText);
                Assert.Contains("BA 11  10MAR  LHR-SIN  21:30-05:50  Y HK", decoded.ScreenText24);
                Assert.Contains("HOTEL HARBOUR VIEW HOTEL  12MAR-15MAR  HC998877", decoded.ScreenText);

                // The markup panel works on the fares the screen marks with FareAllowMarkup.
                var fare = Regex.Match(decoded.ScreenHtml, "name=\"FareAllowMarkup\" FAMBase=\"(?<base>[^\"]*)\" FAMOrig=\"(?<orig>[^\"]*)\"");
                // Apply adds the percentage of the base to the original shown amount and keeps its
                // currency; for example, USD 120.50 with a base of 100.00 and 10% gives USD
                // 130.50.
                Assert.Equal("GBP 1518.55", FareMarkup.Apply(fare.Groups["orig"].Value, fare.Groups["base"].Value, 10m, true));
            }
        }

        [Fact]
        public void ShoppingMarkupShowsOnceTheRenderedScreensAreCleared()
        {
            using (new SabreHostSession("Shopping"))
            {
                var gds = GDSSelector.GetGDS();
                var session = gds.SessionTransactions.GetGDSSessionInfo();
                // The options are the same objects that are placed in Data, so marking them up
                // later changes what the next render sees.
                var options = gds.FlightTransactions.GetFlightsFromShopping();
                var decoded = new DecoderViewModel
                {
                    Data = new Dictionary<string, object> { { "ShoppingItems", options } },
                    HTMLTemplate = Template(session, "dsshoppingdecoder1", "HTML"),
                    TextTemplate = Template(session, "dsshoppingdecoder1", "TEXT")
                };
                Assert.Contains("GBP 1,150.00", decoded.ScreenText);

                // As Apply does for shopping: mark every option up, then clear and render again.
                options.ForEach(o => { o.FareMarkupValue = 10m; o.FareMarkUpIsPercentage = true; });
                // The amount is still the old one because the screens were rendered when first
                // read and are not rebuilt when the options change.
                Assert.Contains("GBP 1,150.00", decoded.ScreenText);
                // Clear drops the rendered screens, so the next read renders again from the
                // marked-up options: 1,150.00 plus 10% is 1,265.00.
                decoded.Clear();

                // The pattern needs whitespace after the amount, so a longer number starting with
                // the same digits cannot match.
                Assert.Matches(@"GBP 1,265\.00\s", decoded.ScreenText);
                Assert.DoesNotContain("GBP 1,150.00", decoded.ScreenText);
                Assert.Contains("GBP 1,265.00<", decoded.ScreenHtml24);
            }
        }

        /// <summary>
        /// Looks up the template by the session's SOA id and host GDS, the product code and the
        /// type, which is HTML or TEXT; the two empty arguments are passed as they stand.
        /// </summary>
        private static string Template(SessionInfo session, string productCode, string type)
        {
            return ProductCustomisation.GetCustomisation(session.PelvirioSOAID, session.HostGDS, "", "", productCode, type);
        }
    }
}
