/*
 * Indexes the passenger and itinerary elements of a booking XML by reference number, mapping each
 * to its line number. The two dictionaries are static, so every caller shares them. Init must run
 * before the properties are read, since until then they return null. Each Init call replaces both
 * maps.
 */
namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Helpers
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    public class PaxSegReference
    {
        private static Dictionary<string, string> _paxReference;

        private static Dictionary<string, string> _segReference;

        public static Dictionary<string, string> PaxReference
        {
            get
            {
                return _paxReference;
            }
        }

        public static Dictionary<string, string> SegReference
        {
            get
            {
                return _segReference;
            }
        }

        public static void Init(XDocument bookingFile)
        {
            _paxReference = new Dictionary<string, string>();
            _segReference = new Dictionary<string, string>();

            if (bookingFile != null)
            {
                // Only passenger elements whose segmentName is NM are indexed; an element lacking
                // segmentName, lineNumber or reference/number throws NullReferenceException.
                var passengerDetails = bookingFile.Descendants("travellerInfo").Descendants("elementManagementPassenger").Where(emp => emp.Element("segmentName").Value == "NM");
                var travelProduct = bookingFile.Descendants("originDestinationDetails").Descendants("itineraryInfo").Descendants("elementManagementItinerary");

                foreach (var paxDetail in passengerDetails)
                {
                    var lineNumber = paxDetail.Element("lineNumber").Value;
                    var reference = paxDetail.Element("reference").Element("number").Value;
                    // Dictionary.Add throws ArgumentException on a repeated reference number, so a
                    // duplicate stops Init with the maps only partly filled.
                    _paxReference.Add(reference, lineNumber);
                }

                foreach (var prodTrip in travelProduct)
                {
                    var lineNumber = prodTrip.Element("lineNumber").Value;
                    var reference = prodTrip.Element("reference").Element("number").Value;
                    _segReference.Add(reference, lineNumber);
                }
            }
        }
    }
}
