/*
 * Turns the cached reservation XML in GDSCache.GDSPNR into a list of Ancillary objects, one for
 * each General element found under PassengerReservation/Segments/Segment whose Line Type is not
 * "RAL". Each element's child elements fill the simple fields. Location elements give the start
 * and end points. The Line Type picks the ancillary type and subtype. Tour details come from a
 * Tour element when there is one, and otherwise from the slash-separated Text entries. The
 * reservation must already be loaded into GDSCache, because that shared state is read here and
 * never filled.
 */
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GeneralEnums = Pelvirio.ApplicationFramework.Models.GDS.GeneralEnums;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.Segments
{
    internal class AncillaryTransactions : IAncillaryTransactions
    {
        /// <summary>
        /// Builds a new list on every call from the current GDSCache contents, so repeated calls
        /// return fresh objects and return an empty list when no element passes the filter.
        /// </summary>
        public List<Ancillary> GetAncillary()
        {
            var tmpAncillaries = new List<Ancillary>();

            // The "RAL" filter runs on the Line child of each General element, so only non-RAL
            // lines become ancillaries.
            var ancillaries = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation")
                .Descendants(GDSCache.SNSGetRes + "Segments")
                .Descendants(GDSCache.SNSGetRes + "Segment")
                .Descendants(GDSCache.SNSGetRes + "General")
                .Where(
                gen => gen.Element(GDSCache.SNSGetRes + "Line").Attribute("Type").Value != "RAL"
                );
            foreach (var ancillary in ancillaries)
            {
                var lineElement = ancillary.Element(GDSCache.SNSGetRes + "Line");
                // The Line Number is used twice, as the numeric OrigNumber and as the text of the
                // segment association star string.
                var line = lineElement?.Attribute("Number")?.Value;
                var lineStatus = lineElement?.Attribute("Status")?.Value;
                var ancStartDT = ancillary.Element(GDSCache.SNSGetRes + "DateTime");
                var ancillary_tmp = new Ancillary()
                {
                    OrigData = "",
                    OrigNumber = string.IsNullOrEmpty(line) ? 0 : Convert.ToInt32(line),
                    OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, line),
                    IsPassive = true,
                    IsPast = ancillary.Attribute("isPast").Value == "true",
                    StartDateTime = ancStartDT == null ? new DateTime() : DateTimeConverter.ConvertHostFormat(ancStartDT.Value, true),
                    Status = new Status() { Code = lineStatus },
                    Vendor = new Vendor() { Code = ancillary.Element(GDSCache.SNSGetRes + "Vendor")?.Attribute("Code")?.Value },
                    Quantity = ancillary.Element(GDSCache.SNSGetRes + "NumberInParty") != null ? Convert.ToInt32(ancillary.Element(GDSCache.SNSGetRes + "NumberInParty").Value) : 1,
                    ServiceInformation = ancillary.Element(GDSCache.SNSGetRes + "ServiceInformation")?.Value,
                    ConfirmationNumber = ancillary.Element(GDSCache.SNSGetRes + "ConfirmationNumber")?.Value?.TrimEnd('-'),
                    ShipOrVehicleName = ancillary.Element(GDSCache.SNSGetRes + "ShipOrVehicleName")?.Value,
                    SpaceReserved = ancillary.Element(GDSCache.SNSGetRes + "SpaceReserved")?.Value
                };
                // insert locations
                var locationElement = ancillary.Element(GDSCache.SNSGetRes + "Location");
                // Location and OriginLocation are applied in that order, so when both exist the
                // OriginLocation code overwrites the StartPoint taken from Location. Their Point
                // values go under separate keys.
                var originLocationElement = ancillary.Element(GDSCache.SNSGetRes + "OriginLocation");
                var destLocationElement = ancillary.Element(GDSCache.SNSGetRes + "DestinationLocation");
                // A Location element without a LocationCode attribute leaves StartPoint null,
                // which lets the "ZZZ" fallback below apply.
                if (locationElement != null)
                {
                    ancillary_tmp.StartPoint = locationElement.Attribute("LocationCode")?.Value;
                    if (locationElement.Attribute("Point") != null)
                    {
                        ancillary_tmp.CustomProperties.Add("LocationPoint", locationElement.Attribute("Point").Value);
                    }
                }
                if (originLocationElement != null)
                {
                    ancillary_tmp.StartPoint = originLocationElement.Attribute("LocationCode")?.Value;
                    if (originLocationElement.Attribute("Point") != null)
                    {
                        ancillary_tmp.CustomProperties.Add("OriginPoint", originLocationElement.Attribute("Point").Value);
                    }
                }
                // Only DestinationLocation sets EndPoint, so EndPoint stays null when that element
                // is missing.
                if (destLocationElement != null)
                {
                    ancillary_tmp.EndPoint = destLocationElement.Attribute("LocationCode")?.Value;
                    if (destLocationElement.Attribute("Point") != null)
                    {
                        ancillary_tmp.CustomProperties.Add("DestPoint", destLocationElement.Attribute("Point").Value);
                    }
                }
                //transport types
                string ancType = lineElement?.Attribute("Type")?.Value; //line
                // Each listed Line Type maps to a fixed AncilType and SubType pair. Any other
                // value, including a missing Type, falls to OTHER/OTHER. For example, "SUR" gives
                // GROUND with SubType "LIMO", and "INS" gives TRANSPORT with SubType "INSURANCE".
                switch (ancType)
                {
                    case "ATX":
                        ancillary_tmp.AncilType = GeneralEnums.AncillaryTypes.TRANSPORT;
                        ancillary_tmp.SubType = "AIR TAXI";
                        break;
                    case "BUS":
                        ancillary_tmp.AncilType = GeneralEnums.AncillaryTypes.GROUND;
                        ancillary_tmp.SubType = "BUS";
                        break;
                    case "INS":
                        ancillary_tmp.AncilType = GeneralEnums.AncillaryTypes.TRANSPORT;
                        ancillary_tmp.SubType = "INSURANCE";
                        break;
                    case "LAN":
                        ancillary_tmp.AncilType = GeneralEnums.AncillaryTypes.GROUND;
                        ancillary_tmp.SubType = "LAND";
                        break;
                    case "SEA":
                        ancillary_tmp.AncilType = GeneralEnums.AncillaryTypes.TRANSPORT;
                        ancillary_tmp.SubType = "SEA";
                        break;
                    case "SUR":
                        ancillary_tmp.AncilType = GeneralEnums.AncillaryTypes.GROUND;
                        ancillary_tmp.SubType = "LIMO";
                        break;
                    case "TOR":
                        ancillary_tmp.AncilType = GeneralEnums.AncillaryTypes.HOTEL;
                        ancillary_tmp.SubType = "TOUR";
                        break;
                    default:
                        ancillary_tmp.AncilType = GeneralEnums.AncillaryTypes.OTHER;
                        ancillary_tmp.SubType = "OTHER";
                        break;
                }

                //tour extraction
                var tourElement = ancillary.Element(GDSCache.SNSGetRes + "Tour");
                // A structured Tour element takes precedence, and in that case OrigData keeps its
                // initial empty string. NumberOfNights defaults to 1 when absent.
                if (tourElement != null)
                {
                    ancillary_tmp.TourCode = tourElement.Element(GDSCache.SNSGetRes + "Code")?.Value;
                    ancillary_tmp.TourName = tourElement.Element(GDSCache.SNSGetRes + "Name")?.Value;
                    ancillary_tmp.TourNumberOfNights = tourElement.Element(GDSCache.SNSGetRes + "NumberOfNights") != null ? Convert.ToInt32(tourElement.Element(GDSCache.SNSGetRes + "NumberOfNights").Value) : 1;
                    ancillary_tmp.TourPrice = tourElement.Element(GDSCache.SNSGetRes + "Price")?.Value;
                    ancillary_tmp.TourRoomType = tourElement.Element(GDSCache.SNSGetRes + "RoomType")?.Value;
                    ancillary_tmp.TourCarInfo = tourElement.Element(GDSCache.SNSGetRes + "CarInfo")?.Value;
                    ancillary_tmp.TourOption = tourElement.Element(GDSCache.SNSGetRes + "Option")?.Value;
                    ancillary_tmp.TourFeature = tourElement.Element(GDSCache.SNSGetRes + "Feature")?.Value;
                    ancillary_tmp.TourMeal = tourElement.Element(GDSCache.SNSGetRes + "Meal")?.Value;
                    ancillary_tmp.TourExtensionInfo = tourElement.Element(GDSCache.SNSGetRes + "Extension")?.Value; //extention info
                }
                else
                {
                    //tour format check check for tour by SI-
                    string description = string.Empty;
                    // Without a Tour element, every Text element is searched, and the kept pieces
                    // from all of them go into one AdditionalInfo list and one description string.
                    var tourNameElements = ancillary.Elements(GDSCache.SNSGetRes + "Text");
                    foreach (var tourNameElement in tourNameElements)
                    {
                        // Each Text value is split on '/', and a piece is kept only if it starts
                        // with none of the nine listed prefixes. For example, "CITY TOUR/SI-ABC/2
                        // NIGHTS" keeps "CITY TOUR" and "2 NIGHTS".
                        var tourInfoFreeText = tourNameElement.Value.Split('/');
                        foreach (var tourInfoText in tourInfoFreeText)
                        {
                            if (!tourInfoText.StartsWith("SI-") 
                                && !tourInfoText.StartsWith("LV-") 
                                && !tourInfoText.StartsWith("AR-")
                                && !tourInfoText.StartsWith("DT-")
                                && !tourInfoText.StartsWith("AT-")
                                && !tourInfoText.StartsWith("FR-")
                                && !tourInfoText.StartsWith("NA-")
                                && !tourInfoText.StartsWith("SP-")
                                && !tourInfoText.StartsWith("CF-"))
                            {
                                ancillary_tmp.AdditionalInfo.Add(new AdditionalInfo() { Data = tourInfoText });
                                // Kept pieces are appended with a leading slash; for the example
                                // above the description becomes "/CITY TOUR/2 NIGHTS".
                                description += "/" + tourInfoText;
                            }
                        }

                    }
                    // Removing the leading slash turns "/CITY TOUR/2 NIGHTS" into the OrigData
                    // "CITY TOUR/2 NIGHTS". When no piece is kept, OrigData is empty.
                    ancillary_tmp.OrigData = description.Trim().TrimStart('/');
                }

                //coerce to Trans
                if (ancillary_tmp.StartPoint == null)
                {
                    // A StartPoint that no location element set, or that came from a location
                    // without a LocationCode, is replaced with "ZZZ" so that it is never null.
                    ancillary_tmp.StartPoint = "ZZZ";
                }

                tmpAncillaries.Add(ancillary_tmp);
            }
            return tmpAncillaries;
        }
    }
}
