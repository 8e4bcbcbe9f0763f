using Pelvirio.ApplicationFramework.GDS;
using Pelvirio.ApplicationFramework.Models.General;
using DecoderSuite.Modules.Availability;

namespace DecoderSuite.Modules.TimeTable
{
    /// <summary>
    /// Builds the timetable decoder view the way AvailabilityController builds availability: the
    /// flights come from the timetable screen, and the licence, templates and sample screens are
    /// the timetable's own.
    /// </summary>
    public class TimeTableController : AvailabilityController
    {
        const string PRODUCT_CODE = "dstimetabledecoder1";

        protected override string ProductCode => PRODUCT_CODE;
        protected override string ScreenName => "Timetable";
        protected override string SampleHtml => Properties.Resources.TimeTableHtml;
        protected override string SampleText => Properties.Resources.TimeTableText;

        protected override AvailOrTimetableResponse GetFlights(IGDS gds)
        {
            return gds.FlightTransactions.GetFlightsFromTimeTable(NumPages);
        }
    }
}
