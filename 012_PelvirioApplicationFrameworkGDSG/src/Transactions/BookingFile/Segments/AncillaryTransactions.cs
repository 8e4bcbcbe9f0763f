/*
 * Turns the non-air segments of the cached booking XML into Ancillary items, skipping hotel and
 * car segments. GetAncillary reads each NonAirSeg element from GDSCache.GDSPNR and copies its
 * fields. DecipherAncilType gives the broad category from the Type code. DecipherSegmentType gives
 * a finer label, taken first from the segment text through a configured regular expression and
 * otherwise from the Type code. Segments labelled EKLimo go to DecipherEKLimoDetails, which pulls
 * flight and time details out of the text with a second configured pattern and relabels them as
 * Limo; each item is then marked past or not against the current local time.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Models.GDS;
using GeneralEnums = Pelvirio.ApplicationFramework.Models.GDS.GeneralEnums;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System.Text.RegularExpressions;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.Segments
{
    public class AncillaryTransactions : IAncillaryTransactions
    {
        /// <summary>
        /// Get a list of ancillary items.
        /// </summary>
        /// <returns></returns>
        public List<Ancillary> GetAncillary()
        {
            var ancilList = new List<Ancillary>();

            // Reads the shared PNR document held in GDSCache.GDSPNR, so the result reflects
            // whatever booking is loaded there; NonAirSeg elements at any depth are included.
            var segments = GDSCache.GDSPNR.Descendants("NonAirSeg");

            foreach (var segment in segments)
            {
                // Type is required: a segment without it throws a NullReferenceException here, as
                // do the other elements read with .Value below (SegNum, StartDt, StartPt, Status,
                // Vnd, NumPersons); only Text and EndDt are optional.
                var segType = segment.Element("Type").Value;

                //Exclude hotel and car, specific info for those segments is captured elsewhere
                if (segType == "HTL" || segType == "CAR") { continue; }

                // SegNum and NumPersons go through Convert.ToInt32, so non-numeric content throws
                // FormatException and aborts the whole list. SubType is worked out from the raw
                // Text element, separately from the OrigData copy.
                var newAncillary = new Ancillary()
                {
                    IsPassive = true,
                    OrigNumber = Convert.ToInt32(segment.Element("SegNum").Value),
                    OrigData = segment.Element("Text")?.Value ?? string.Empty,
                    OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, segment.Element("SegNum").Value),
                    StartDateTime =   DateTimeConverter.ConvertLongHostFormat(segment.Element("StartDt").Value,string.Empty),
                    StartPoint = segment.Element("StartPt").Value,
                    Status = new Status() { Code = segment.Element("Status").Value },
                    Vendor = new Vendor() { Code = segment.Element("Vnd").Value },
                    AncilType = DecipherAncilType(segType),
                    SubType = DecipherSegmentType(segment),                  
                    Quantity = Convert.ToInt32(segment.Element("NumPersons").Value)
                };

                // EndDt is optional; when it is absent or empty, EndDateTime is left unset and the
                // IsPast check below falls back to the start date.
                if (segment.Element("EndDt")!=null && !string.IsNullOrEmpty(segment.Element("EndDt").Value))
                {
                    newAncillary.EndDateTime = DateTimeConverter.ConvertLongHostFormat(segment.Element("EndDt").Value, string.Empty);
                }

                //Continue decyphering segments except when we see an EK Limo since it requires additional decyphering to get travel info.
                if (newAncillary.SubType == "EKLimo")
                {
                    // Must run after SubType is set, because the check keys on the EKLimo label,
                    // and before IsPast, because it can replace StartDateTime with the date plus a
                    // captured time.
                    DecipherEKLimoDetails(newAncillary);
                }

                // Uses the end date when one was set, otherwise the start. For example, a segment
                // that started yesterday with no EndDt is past, while one that started yesterday
                // but ends tomorrow is not. The comparison uses local DateTime.Now.
                newAncillary.IsPast = newAncillary.EndDateTime != DateTime.MinValue ? DateTime.Now > newAncillary.EndDateTime : DateTime.Now > newAncillary.StartDateTime;

                ancilList.Add(newAncillary);
            }

            return ancilList;
        }

        /// <summary>
        /// Decipher the ancillary segment type.
        /// </summary>
        /// <param name="typeCode"></param>
        /// <returns></returns>
        private GeneralEnums.AncillaryTypes DecipherAncilType(string typeCode)
        {
            // Maps the four Type codes listed here to their category; any other code, including
            // codes that DecipherSegmentType names such as BUS or RAI, becomes Misc.
            switch (typeCode)
            {
                case "ATX":
                    return GeneralEnums.AncillaryTypes.Auxiliary;
                case "SUR":
                    return GeneralEnums.AncillaryTypes.Surface;
                case "TUR":
                    return GeneralEnums.AncillaryTypes.Tour;
                case "SVC":
                    return GeneralEnums.AncillaryTypes.Service;
                default:
                    return GeneralEnums.AncillaryTypes.Misc;
            }
        }

        /// <summary>
        /// Decipher the current segment to figure out segment type.
        /// </summary>
        /// <param name="segInfo"></param>
        /// <returns></returns>
        private string DecipherSegmentType(XElement segInfo)
        {
            // The pattern is fetched by the Travelport_AuxSegmentTypes key on every call, and its
            // named groups decide the label; a missing Text element is matched as an empty string.
            Match reg = Regex.Match(segInfo.Element("Text")?.Value ?? string.Empty, ZENMETRAConfigHelper.RegExFromSOA("Travelport_AuxSegmentTypes"));

            // Groups are tested in a fixed order and the first one that captured wins, so
            // reordering these checks changes the label for text that satisfies more than one
            // group. A match in which none of these groups captured falls through to the Type
            // mapping.
            if (reg.Success)
            {
                if (reg.Groups["Fee"].Success)
                {
                    return "Fee";
                }

                if (reg.Groups["LoungePass"].Success)
                {
                    return "Lounge Pass";
                }

                if (reg.Groups["Parking"].Success)
                {
                    return "Parking";
                }

                if (reg.Groups["Chauffeur"].Success)
                {
                    return "Chauffeur";
                }

                if (reg.Groups["Rail"].Success)
                {
                    return "Rail";
                }

                if (reg.Groups["Ferry"].Success)
                {
                    return "Ferry";
                }
                if (reg.Groups["Limo"].Success)
                {
                    return "Limo";
                }

                // EKLimo is only a marker: GetAncillary reacts to it, and DecipherEKLimoDetails
                // replaces it with Limo.
                if (reg.Groups["EKLimo"].Success)
                {
                    return "EKLimo";
                }
            }

            // Fall back to the booking segment type
            switch (segInfo.Element("Type").Value)
            {
                // Reached when the text gives no label. HTL and CAR never get here from
                // GetAncillary because they are skipped there. MIS and MTP both give Misc, and any
                // unlisted code gives Unknown.
                case "AIR":
                    return "AIR";
                case "ATX":
                    return "Auxiliary";
                case "BUS":
                    return "Bus";
                case "CAR":
                    return "Car";
                case "CRU":
                    return "Cruise";
                case "CUR":
                    return "Currency";
                case "CXL":
                    return "Cancel";
                case "DLV":
                    return "Delivery";
                case "EXC":
                    return "Exclude";
                case "FEE":
                    return "Fee";
                case "FEX":
                    return "Foreign Exchange";
                case "FOR":
                    return "Forms";
                case "GRP":
                    return "Group";
                case "HTL":
                    return "Hotel";
                case "INC":
                    return "Includes";
                case "INS":
                    return "Insurance";
                case "LES":
                    return "Leisure";
                case "LIM":
                    return "Limousine";
                case "LND":
                    return "Land";
                case "MIS":
                    return "Misc";
                case "MTP":
                    return "Misc";
                case "OTH":
                    return "Other";
                case "PKG":
                    return "Package";
                case "RAI":
                    return "Rail";
                case "RAL":
                    return "Railroad";
                case "SEA":
                    return "Seaplane";
                case "SOF":
                    return "Software";
                case "SUP":
                    return "Supply";
                case "SUR":
                    return "Surface";
                case "SVC":
                    return "Service";
                case "TUR":
                    return "Tour";
                case "THE":
                    return "Theater";
                case "TKT":
                    return "Ticket";
                case "TFR":
                    return "Transfer";
                case "TRN":
                    return "Train";
                case "TXI":
                    return "Taxi";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Process auxillary text field for EK Limo segments.
        /// </summary>
        /// <param name="auxSeg"></param>
        private void DecipherEKLimoDetails(Ancillary auxSeg)
        {
            // A second configured pattern, keyed Travelport_AuxEKLimo, runs against OrigData,
            // which holds the segment's Text or an empty string.
            var reg = Regex.Match(auxSeg.OrigData, ZENMETRAConfigHelper.RegExFromSOA("Travelport_AuxEKLimo"));
            if (reg.Success)
            {
                // Set only on a match, so callers can tell whether the EK_ fields below were
                // filled.
                auxSeg.EKLimoDataAvailable = true;

                if(reg.Groups["Time"].Success)
                {
                    // Rebuilds the start from its date part in yyyyMMdd form plus the captured
                    // Time text, replacing the time StartDateTime had before. Without a Time
                    // capture the original start stays.
                    auxSeg.StartDateTime = DateTimeConverter.ConvertLongHostFormat(auxSeg.StartDateTime.ToString("yyyyMMdd"), reg.Groups["Time"].Value);
                }

                // Groups that did not capture yield empty strings rather than null, so each of
                // these fields is set whenever the pattern matched.
                auxSeg.EK_ArriveOrDepart = reg.Groups["DepArr"].Value;
                auxSeg.EK_FlightVendor = reg.Groups["Vnd"].Value;
                // Leading zeros are stripped, so a captured 0042 becomes 42.
                auxSeg.EK_FlightNumber = reg.Groups["FlightNum"].Value.TrimStart('0');
                auxSeg.EK_TicketingAirport = reg.Groups["TicketingAirport"].Value;
                auxSeg.EK_Info = reg.Groups["Info"].Value;
                // Start and end points are wrapped as IATACode values even when their groups
                // captured nothing.
                auxSeg.EK_FlightStartPoint = new IATACode(reg.Groups["StartPt"].Value);
                auxSeg.EK_FlightEndPoint = new IATACode(reg.Groups["EndPt"].Value);
            }
            // Runs whether or not the pattern matched, so no item leaves GetAncillary with the
            // EKLimo label.
            auxSeg.SubType = "Limo";
        }

        private void DecipherHeathrowExpressDetails(Ancillary auxSeg)
        {
            var reg = Regex.Match(auxSeg.OrigData, ZENMETRAConfigHelper.RegExFromSOA("Travelport_AuxHeathrowExp"));
            auxSeg.SubType = "Rail";
        }
    }
}
