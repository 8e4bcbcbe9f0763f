/*
 * Turns association XML into two StarString collections, one of segment numbers and one of
 * passenger numbers. Both use the separator character from GDSCache. Each constructor stores
 * segments first, taken either from one segment-number element or from the SegNumAry/SegNum
 * descendants of a list. It then stores passengers from AbsNameNum descendants. Empty or "0"
 * passenger numbers are resolved through PassengerFinder, which loads the passenger list on each
 * call.
 */
using Pelvirio.ApplicationFramework.Models.General;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Helpers
{
    public class AssociationsConverter
    {
        public StarString Passengers = new StarString(GDSCache.AssociationsAndCharacter);
        public StarString Segments = new StarString(GDSCache.AssociationsAndCharacter);

        public AssociationsConverter()
        {
        }

        public AssociationsConverter(XElement segNum, IEnumerable<XElement> anythingWithAbsNameNumAsDescendant)
        {
            // Stores the element's text as one segment value, without looking at its descendants.
            Segments.Store(segNum.Value);
            PassengerAssociation = anythingWithAbsNameNumAsDescendant;
        }

        public AssociationsConverter(List<XElement> assocSegs, IEnumerable<XElement> anythingWithAbsNameNumAsDescendant)
        {
            SegmentAssociation = assocSegs;
            PassengerAssociation = anythingWithAbsNameNumAsDescendant;
        }

        public IEnumerable<XElement> SegmentAssociation
        {
            set
            {
                // Descendants on a sequence searches below each given element, so SegNumAry must
                // be nested inside the passed elements, not be one of them.
                IEnumerable<string> descSegs = value.Descendants("SegNumAry").Descendants("SegNum").Select(seg => seg.Value);
                Segments.Store(descSegs);
            }
        }

        public IEnumerable<XElement> PassengerAssociation
        {
            set
            {
                IEnumerable<XElement> descAbsNames = value.Descendants("AbsNameNum").Select(pax => pax);
                // The resolving path runs only if at least one AbsNameNum is empty or "0".
                // Otherwise every value is stored as it is.
                if (descAbsNames.Any(ann => string.IsNullOrEmpty(ann.Value) || ann.Value == "0"))
                {
                    List<string> paxByName = new List<string>();
                    foreach (var abs in descAbsNames)
                    {
                        if (string.IsNullOrEmpty(abs.Value) || abs.Value == "0")
                        {
                            // An empty or "0" AbsNameNum needs sibling LNameNum and PsgrNum elements. If
                            // either is absent, .Value throws a NullReferenceException.
                            Models.GDS.BookingFile.Passenger foundPax = PassengerFinder.FindMatchingPassenger(abs.Parent.Element("LNameNum").Value, abs.Parent.Element("PsgrNum").Value);
                            // Resolved numbers keep the input order. For example, with values "2"
                            // and "0", "2" is added first and then the matched passenger's
                            // AbsNameNumber.
                            if (foundPax is not  null)
                                paxByName.Add(foundPax.AbsNameNumber.ToString());
                        }
                        else
                        {
                            // Other values are kept as they are here. Only empty and "0" values
                            // are resolved.
                            paxByName.Add(abs.Value);
                        }
                    }
                    Passengers.Store(paxByName);
                }
                else
                {
                    IEnumerable<string> descPax = descAbsNames.Select(ann => ann.Value);
                    Passengers.Store(descPax);
                }
            }
        }
    }
}
