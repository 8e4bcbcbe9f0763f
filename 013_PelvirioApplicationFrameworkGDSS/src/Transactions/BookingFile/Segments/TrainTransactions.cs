/*
 * Turns the rail segments of the cached reservation XML into Train models. GetTrains picks each
 * General segment whose Line Type is RAL and sends it to one of two decoders. Segments with a Text
 * line starting "TRAIN*" go to DecipherTrainText, which reads prefixed text lines; all other
 * segments go to DecipherTrainSegment, which reads structured elements and attributes and calls
 * ParseServiceInformationOrSpaceReserved for seats, class and service text. Both decoders return
 * null on any exception and GetTrains drops nulls, so a malformed segment is skipped rather than
 * failing the list. GDSCache.GDSPNR has to hold the reservation before GetTrains is called.
 */
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.Segments
{
    public class TrainTransactions : ITrainTransactions
    {
        public List<Train> GetTrains()
        {
            var trains = new List<Train>();

            // Walks PassengerReservation/Segments/Segment/General in the GDSCache.SNSGetRes
            // namespace. Only the Type attribute of the Line element decides whether a segment is
            // rail.
            var gdsTrains = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation")
                .Descendants(GDSCache.SNSGetRes + "Segments")
                .Descendants(GDSCache.SNSGetRes + "Segment")
                .Descendants(GDSCache.SNSGetRes + "General")
                .Where(gen => gen.Element(GDSCache.SNSGetRes + "Line").Attribute("Type").Value == "RAL"); // RAL Types are Trains

            foreach (var item in gdsTrains)
            {
                // The "TRAIN*" marker only selects which decoder runs.
                var textNodes = item.Elements(GDSCache.SNSGetRes + "Text")
                        .Where(txt => txt.Value.StartsWith("TRAIN*"));

                if (textNodes.Any()) //Text based train from format PNR
                {
                    // The text decoder receives every Text element of the segment, not just the
                    // marker, because it also needs the D-, A-, V-, CL- and NA- lines.
                    var train = DecipherTrainText(item, item.Elements(GDSCache.SNSGetRes + "Text"));

                    if (train != null)
                    {
                        trains.Add(train);
                    }
                }
                else
                {
                    var train = DecipherTrainSegment(item);
                    if (train != null)
                    {
                        trains.Add(train);
                    }
                }
            }

            return trains;
        }

        /// <summary>
        /// Builds a Train from prefixed Text lines. Each required prefix is found with First, so a
        /// segment lacking any of D-, A-, V-, CL-, NA- or TRAIN* throws, and the catch returns
        /// null. The date comes from the origin's DateTime and the times come from the text lines.
        /// </summary>
        private Train DecipherTrainText(XElement item, IEnumerable<XElement> textNodes)
        {
            try
            {
                // D- and A- lines hold a station and a time separated by '*'. For example,
                // "D-ABC*0930" becomes ["ABC", "0930"], so index 0 is the station and index 1 is
                // the time. A line without '*' makes index 1 out of range, and the segment is
                // dropped.
                var departure = textNodes.Where(tn => tn.Value.StartsWith("D-")).First().Value.Replace("D-", "").Split('*');
                var arrival = textNodes.Where(tn => tn.Value.StartsWith("A-")).First().Value.Replace("A-", "").Split('*');
                var origin = item.Element(GDSCache.SNSGetRes + "OriginLocation");
                var startDate = origin.Element(GDSCache.SNSGetRes + "DateTime").Value;

                // The converted times are reformatted as HH:mm:ss and joined to startDate with a
                // 'T' before host-format conversion. As a result, start and end share one date.
                var departTime = DateTimeConverter.ConvertTimeOnly(departure[1]);
                var arrivalTime = DateTimeConverter.ConvertTimeOnly(arrival[1]);

                // The line number feeds OrigNumber through Convert.ToInt32, so a non-numeric value
                // throws and drops the segment. It also builds the segment association StarString.
                var lineNum = item.Element(GDSCache.SNSGetRes + "Line").Attribute("Number").Value;

                // Source is the text after "TRAIN*". StartPoint and EndPoint come from the D- and
                // A- lines, while the decoded names and station names both come from the
                // LocationCode child elements of OriginLocation and DestinationLocation. The
                // confirmation number has trailing '-' characters trimmed.
                var newTrain = new Train
                {
                    OrigData = item.Element(GDSCache.SNSGetRes + "Text")?.Value,
                    OrigNumber = Convert.ToInt32(lineNum),
                    OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, lineNum),
                    IsPassive = true,
                    Source = textNodes.First(tn => tn.Value.StartsWith("TRAIN*")).Value.Replace("TRAIN*",""),
                    StartDateTime = DateTimeConverter.ConvertHostFormat(string.Format("{0}T{1}", startDate, departTime.ToString("HH:mm:ss")), true),
                    StartPoint = departure[0],
                    StartPointDecoded = origin.Element(GDSCache.SNSGetRes + "LocationCode").Value,
                    StartPointStationName = origin.Element(GDSCache.SNSGetRes + "LocationCode").Value,
                    Status = new Status() { Code = item.Element(GDSCache.SNSGetRes + "Line").Attribute("Status").Value },
                    Vendor = new Vendor
                    {
                        Code = item.Element(GDSCache.SNSGetRes + "Vendor").Attribute("Code").Value,
                        Name = textNodes.Where(tn => tn.Value.StartsWith("V-")).First().Value.Replace("V-",""),
                        Type = Vendor.VendorType.Rail
                    },
                    BookingClass = textNodes.Where(tn => tn.Value.StartsWith("CL-")).First().Value.Replace("CL-",""),
                    ConfirmationNumber = item.Element(GDSCache.SNSGetRes + "ConfirmationNumber").Value.TrimEnd('-'),
                    EndDateTime = DateTimeConverter.ConvertHostFormat(string.Format("{0}T{1}", startDate, arrivalTime.ToString("HH:mm:ss")), true),
                    EndPoint = arrival[0],
                    EndPointDecoded = item.Element(GDSCache.SNSGetRes + "DestinationLocation").Element(GDSCache.SNSGetRes + "LocationCode").Value,
                    EndPointStationName = item.Element(GDSCache.SNSGetRes + "DestinationLocation").Element(GDSCache.SNSGetRes + "LocationCode").Value,
                    TrainNumber = textNodes.Where(tn => tn.Value.StartsWith("NA-")).First().Value.Replace("NA-","")
                };

                // Both times use the start date; an end time earlier than the start time is
                // moved to the following day.
                if (newTrain.EndDateTime < newTrain.StartDateTime)
                    newTrain.EndDateTime += TimeSpan.FromDays(1);

                // Compared with the local current time, so a train counts as past once its
                // adjusted end time has gone by.
                newTrain.IsPast = System.DateTime.Now > newTrain.EndDateTime;

                return newTrain;
            }catch(Exception ex)
            {
                // Any missing element, bad number or bad time ends up here. The exception is
                // discarded and GetTrains skips the segment.
                return null;
            }
        }

        /// <summary>
        /// Builds a Train from a structured segment. Unlike the text path, dates come from the
        /// segment's own DateTime and ArrivalDateTime, and station codes come from LocationCode
        /// attributes. Several missing optional elements get defaults instead of failing. Further
        /// details come from SpaceReserved, ServiceInformation and a '/'-separated Text line, in
        /// that order.
        /// </summary>
        private Train DecipherTrainSegment(XElement item)
        {
            try
            {
                var origin = item.Element(GDSCache.SNSGetRes + "OriginLocation");
                var destination = item.Element(GDSCache.SNSGetRes + "DestinationLocation");
                var startDate = item.Element(GDSCache.SNSGetRes + "DateTime").Value;
                // Without ArrivalDateTime, the end time equals the start time.
                var arrivalDate = item.Element(GDSCache.SNSGetRes + "ArrivalDateTime") != null ? item.Element(GDSCache.SNSGetRes + "ArrivalDateTime").Value : startDate;
                var todRef = false;
                var confNumber = "";

                // With no ConfirmationNumber element, the confirmation may sit in
                // ServiceInformation. todRef records that case so ServiceInformation is not parsed
                // again later for seats or class.
                if (item.Element(GDSCache.SNSGetRes + "ConfirmationNumber") == null)
                {
                    var serviceInfo = item.Element(GDSCache.SNSGetRes + "ServiceInformation");
                    if (serviceInfo != null)
                    {
                        if (serviceInfo.Value.StartsWith("TOD REF "))
                        {
                            todRef = true;
                            // Removes the 8-character "TOD REF " prefix, so "TOD REF X12" gives
                            // "X12".
                            confNumber = serviceInfo.Value.Remove(0, 8);
                        } else if(serviceInfo.Value.StartsWith("CF-"))
                        {
                            todRef = true;
                            // Drops the 3-character prefix, so "CF-X12" gives "X12".
                            confNumber = serviceInfo.Value.Substring(3);
                        }
                    }
                }
                else
                {
                    // Trailing dashes are trimmed, so "X12--" gives "X12".
                    confNumber = item.Element(GDSCache.SNSGetRes + "ConfirmationNumber").Value.TrimEnd('-');
                }

                var lineNum = item.Element(GDSCache.SNSGetRes + "Line").Attribute("Number").Value;

                // NumberOfSeatsHeld defaults to 1 when NumberInParty is absent. TrainNumber
                // defaults to "TRAIN", which the NA- handling below treats as replaceable.
                // BookingClass is left unset here, so the first class found later wins.
                var newTrain = new Train
                {
                    OrigData = item.Element(GDSCache.SNSGetRes + "Text")?.Value,
                    OrigNumber = Convert.ToInt32(lineNum),
                    OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, lineNum),
                    IsPassive = true,
                    StartDateTime = DateTimeConverter.ConvertHostFormat(startDate, true),
                    Status = new Status() { Code = item.Element(GDSCache.SNSGetRes + "Line").Attribute("Status").Value },
                    Vendor = new Vendor
                    {
                        Code = item.Element(GDSCache.SNSGetRes + "Vendor").Attribute("Code").Value,
                        Type = Vendor.VendorType.Rail
                    },
                    NumberOfSeatsHeld = item.Element(GDSCache.SNSGetRes + "NumberInParty") != null ? Convert.ToInt32(item.Element(GDSCache.SNSGetRes + "NumberInParty").Value) : 1,
                    TrainNumber = item.Element(GDSCache.SNSGetRes + "ShipOrVehicleName") != null ? item.Element(GDSCache.SNSGetRes + "ShipOrVehicleName").Value : "TRAIN",
                    ConfirmationNumber = confNumber,
                    EndDateTime = DateTimeConverter.ConvertHostFormat(arrivalDate, true)
                };

                // A three-character LocationCode is kept as the start point code, with the Point
                // attribute as extra info. Any other length stores "U/K" as the code and keeps the
                // full value as the decoded and IATA name, with Point as the station name. Without
                // the attribute, the start point stays unset.
                var startPointLocCode = origin.Attribute("LocationCode");
                if (startPointLocCode != null)
                {
                    if (startPointLocCode.Value.Length == 3) // IATA
                    {
                        newTrain.StartPoint = startPointLocCode.Value;
                        newTrain.StartPointInfo = origin.Attribute("Point") != null ? origin.Attribute("Point").Value : string.Empty;
                    }
                    else // U/K (Unknown)
                    {
                        newTrain.StartPoint = "U/K";
                        newTrain.StartPointDecoded = startPointLocCode.Value;
                        newTrain.StartPointIATA.Name = startPointLocCode.Value;
                        newTrain.StartPointStationName = origin.Attribute("Point") != null ? origin.Attribute("Point").Value : string.Empty;
                    }
                }

                // Applies the same length rule as the start point, using DestinationLocation.
                var endPointLocCode = destination.Attribute("LocationCode");
                if (endPointLocCode != null)
                {
                    if (endPointLocCode.Value.Length == 3) // IATA
                    {
                        newTrain.EndPoint = endPointLocCode.Value;
                        newTrain.EndPointInfo = destination.Attribute("Point") != null ? destination.Attribute("Point").Value : string.Empty; ;
                    }
                    else // U/K (Unknown)
                    {
                        newTrain.EndPoint = "U/K";
                        newTrain.EndPointDecoded = endPointLocCode.Value;
                        newTrain.EndPointIATA.Name = endPointLocCode.Value;
                        newTrain.EndPointStationName = destination.Attribute("Point") != null ? destination.Attribute("Point").Value : string.Empty;
                    }
                }

                //Seat parsing
                var spaceReserved = item.Element(GDSCache.SNSGetRes + "SpaceReserved");
                // SpaceReserved is parsed with serviceInfo false, so unmatched text becomes seats.
                // ServiceInformation is parsed with true, so unmatched text is stored as is.
                // Because a class is only set while BookingClass is empty, running SpaceReserved
                // first lets its class take precedence.
                ParseServiceInformationOrSpaceReserved(newTrain, spaceReserved, false);
                if (!todRef)
                {
                    var serviceInfo = item.Element(GDSCache.SNSGetRes + "ServiceInformation");
                    ParseServiceInformationOrSpaceReserved(newTrain, serviceInfo, true);
                }

                var txtNode = item.Element(GDSCache.SNSGetRes + "Text");
                if (txtNode != null)
                {
                    // Each '/'-separated part is checked by prefix, and parts with no known prefix
                    // are ignored.
                    foreach (var txtItem in txtNode.Value.Split('/'))
                    {
                        // "BD-" is for Boarding
                        if (txtItem.StartsWith("BD-"))
                        {
                            string boardStation = txtItem.Substring(3);
                            // Boarding text is appended after any Point info with a space. For
                            // example, info "P1" plus "BD-B2" gives "P1 B2".
                            newTrain.StartPointInfo = String.IsNullOrEmpty(newTrain.StartPointInfo) ? boardStation : newTrain.StartPointInfo + " " + boardStation;
                        }
                        // "OF-" is for Off Station
                        else if (txtItem.StartsWith("OF-"))
                        {
                            string offStation = txtItem.Substring(3);
                            // Off station text is appended to EndPointInfo in the same way as
                            // boarding text.
                            newTrain.EndPointInfo = String.IsNullOrEmpty(newTrain.EndPointInfo) ? offStation : newTrain.EndPointInfo + " " + offStation;
                        }
                        // "CL-" Class Code
                        else if (txtItem.StartsWith("CL-"))
                        {
                            // A class already found in SpaceReserved or ServiceInformation takes
                            // precedence over CL- text.
                            if (String.IsNullOrEmpty(newTrain.BookingClass))
                            {
                                string trainClass = txtItem.Substring(3);
                                newTrain.BookingClass = trainClass;
                                newTrain.BookingClassName = trainClass;
                                newTrain.BookingCabinName = trainClass;
                            }
                        }
                        // "NA-" Rail number
                        else if (txtItem.StartsWith("NA-"))
                        {
                            // Replaces the train number only when it is empty or the "TRAIN"
                            // default, so a ShipOrVehicleName value is kept.
                            if (String.IsNullOrEmpty(newTrain.TrainNumber) || newTrain.TrainNumber == "TRAIN")
                            {
                                newTrain.TrainNumber = txtItem.Substring(3);
                            }
                        }
                    }

                }

                newTrain.IsPast = System.DateTime.Now > newTrain.EndDateTime;

                return newTrain;
            }
            catch (Exception ex)
            {
                // As in the text path, any failure drops the segment by returning null.
                return null;
            }

        }

        //Seat parsing; unparsed service information is placed in ServiceInformation
        private void ParseServiceInformationOrSpaceReserved(Train newTrain, XElement node, bool serviceInfo)
        {
            // A null node leaves the train unchanged. Otherwise the seat pattern is tried first,
            // then the class pattern, then the fallback chosen by serviceInfo. Both pattern texts
            // are read from configuration by key.
            if (node != null)
            {
                var regexSeat = System.Text.RegularExpressions.Regex.Match(node.Value, ZENMETRAConfigHelper.RegExFromSOA("Sabre_RALSegmentTrainSeatNumbers"));
                if (regexSeat.Success)
                {
                    // The seat pattern is expected to define CoachNum and SeatNum groups; a group
                    // name the pattern lacks yields an empty string. Only the first match is used,
                    // so this branch adds at most one seat per node.
                    newTrain.Seats.Add(new Seat { TrainCoach = regexSeat.Groups["CoachNum"].Value, Location = regexSeat.Groups["SeatNum"].Value, OrigData = node.Value });
                } else
                {
                    var regexClass = System.Text.RegularExpressions.Regex.Match(node.Value, ZENMETRAConfigHelper.RegExFromSOA("Sabre_RALSegmentTrainClassOfTravel"));
                    // A class match is ignored once BookingClass is set, and control then falls
                    // through to the fallback below.
                    if (regexClass.Success && string.IsNullOrEmpty(newTrain.BookingClass))
                    {
                        //parse booking class out of ServiceInformation field
                        newTrain.BookingClass = regexClass.Value;
                        // The whole match text is used for the class, the class name and the cabin
                        // name, and the full node text is still kept as ServiceInformation.
                        newTrain.BookingClassName = regexClass.Value;
                        newTrain.BookingCabinName = regexClass.Value;
                        newTrain.ServiceInformation = node.Value;
                    } else
                    {
                        //Place ServiceInformation directly in ServiceInformation field, no parsing
                        if (serviceInfo)
                        {
                            // The return keeps ServiceInformation text from also being split into
                            // seats.
                            newTrain.ServiceInformation = node.Value;
                            return;
                        }
                        // SpaceReserved text is split on single spaces. "12A 12B" adds two seats,
                        // while "12A" adds one seat holding the whole value.
                        var seperator = node.Value.Split(' ');
                        if (seperator.Count() > 1)
                        {
                            foreach (var seat in seperator)
                            {
                                newTrain.Seats.Add(new Seat { Location = seat, OrigData = seat });
                            }
                        }
                        else
                        {
                            newTrain.Seats.Add(new Seat { Location = node.Value, OrigData = node.Value });
                        }
                    }
                }
            }
        }

    }
}
