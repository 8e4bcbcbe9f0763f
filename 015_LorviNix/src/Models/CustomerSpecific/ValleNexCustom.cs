/*
 * Holds yacht and crew details for a customer letter and adds two entries to a shared template
 * dictionary: the routing built from the flight segments only, and the letter details taken from
 * the generation options.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorviNix.Models.CustomerSpecific
{
    public class ValleNexCustom
    {
        public string YachtName { get; set; }
        public string YachtCountry { get; set; }
        public string YachtOfficalNum { get; set; }
        public string CrewName { get; set; }
        public string Rank { get; set; }
        public string Nationality { get; set; }
        public DateTime PaxDOB { get; set; }
        public DateTime PassportExpiryDate { get; set; }


        public string PassportNum { get; set; }
        public string BookingRef { get; set; }
        public string ETicketRef { get; set; }

        public void BuildDataDictionaryCustomerSpecific(List<Segment> segments, Dictionary<string, object> DataDictionary, ItineraryGenerateOptions _model)
        {
            // Segments that are not flights are filtered out first, so only flights shape the
            // routing text.
            var SegmentRouting = SegmentHelpers.GetFullRouting(segments.Where(seg => seg is Flight));
            // Dictionary.Add throws on an existing key, so call this once per dictionary.
            DataDictionary.Add("BMLetterRouting", SegmentRouting);

            DataDictionary.Add("ValleNexLetterDetails", _model.ValleNexLetterDetails);
        }
    }
}
