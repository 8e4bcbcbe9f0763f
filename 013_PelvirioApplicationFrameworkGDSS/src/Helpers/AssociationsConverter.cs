/*
 * Reads passenger and air-segment association data from the cached reservation XML in
 * GDSCache.GDSPNR, with every element name qualified by the GDSCache.SNSGetRes namespace. Both
 * methods read that shared document directly, so it must be loaded before either is called.
 */
using Pelvirio.ApplicationFramework.GDS.Sabre.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Pelvirio.ApplicationFramework.Shared.Helpers;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Helpers
{
    public class AssociationsConverter
    {
        /// <summary>
        /// Maps each passenger's nameId attribute to its nameAssocId parsed as an int. A repeated
        /// nameId makes Dictionary.Add throw, and a non-numeric nameAssocId makes Convert.ToInt32
        /// throw.
        /// </summary>
        public static Dictionary<string, int> GetPassengerAbsNameNumbers()
        {
            var passengerNameAbsAssociationNumber = new Dictionary<string, int>();

            var passengerData = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation")
                                                    .Descendants(GDSCache.SNSGetRes + "Passengers")
                                                    .Elements(GDSCache.SNSGetRes + "Passenger");
            foreach (var eleP in passengerData)
            {
                passengerNameAbsAssociationNumber.Add(eleP.Attribute("nameId").Value,
                                                        Convert.ToInt32(eleP.Attribute("nameAssocId").Value));
            }

            return passengerNameAbsAssociationNumber;
        }

        public static string GetSegmentFromAssociationID(string assocID)
        {

            // An Air element without a segmentAssociationId never matches, because the
            // null-conditional yields null, which is not equal to the requested ID.
            var airElements = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation")
                                                 .Descendants(GDSCache.SNSGetRes + "Segments")
                                                 .Descendants(GDSCache.SNSGetRes + "Segment")
                                                 .Descendants(GDSCache.SNSGetRes + "Air")
                                                 .Where(air => air.Attribute("segmentAssociationId")?.Value == assocID);
            if (airElements.Any())
            {
                return airElements.First().Attribute("sequence").Value;
            }

            // When no segment matches, the string "0" is returned rather than null.
            return "0";
        }


    }
}
