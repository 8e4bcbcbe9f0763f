using Pelvirio.ApplicationFramework.Models.General;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Helpers
{
    /// <summary>
    /// Holds the passenger and segment line numbers that one booking element applies to. Amadeus
    /// refers to them by tattoo, which PaxSegReference maps to the displayed line number; an
    /// element with no reference applies to all ("ALL").
    /// </summary>
    public class AssociationsConverter
    {
        public StarString Passengers = new StarString(GDSCache.AssociationsAndCharacter);
        public StarString Segments = new StarString(GDSCache.AssociationsAndCharacter);

        /// <summary>
        /// Reads the element's referenceForDataElement or referenceForSegment references (PT a
        /// passenger, ST a segment), not its own elementManagement reference.
        /// </summary>
        public AssociationsConverter(XElement bookingElement)
        {
            var references = bookingElement.Elements()
                .Where(e => e.Name.LocalName == "referenceForDataElement" || e.Name.LocalName == "referenceForSegment")
                .Elements("reference").ToList();
            Passengers.Store(LineNumbers(references.Where(r => r.Element("qualifier")?.Value == "PT").Select(r => r.Element("number")?.Value), PaxSegReference.PaxReference));
            Segments.Store(LineNumbers(references.Where(r => r.Element("qualifier")?.Value == "ST").Select(r => r.Element("number")?.Value), PaxSegReference.SegReference));
        }

        /// <summary>
        /// For a stored fare: the segment tattoos of its segmentReference elements and the
        /// passenger tattoos of its paxSegReference, both in refDetails/refNumber.
        /// </summary>
        public AssociationsConverter(IEnumerable<XElement> segmentReference, XElement paxSegReference)
        {
            Segments.Store(LineNumbers(segmentReference.Descendants("refDetails").Select(r => r.Element("refNumber")?.Value), PaxSegReference.SegReference));
            if (paxSegReference != null)
                Passengers.Store(LineNumbers(paxSegReference.Descendants("refDetails").Select(r => r.Element("refNumber")?.Value), PaxSegReference.PaxReference));
        }

        private static List<string> LineNumbers(IEnumerable<string> tattoos, Dictionary<string, string> reference)
        {
            return tattoos.Where(t => t != null && reference != null && reference.ContainsKey(t)).Select(t => reference[t]).Distinct().ToList();
        }
    }
}
