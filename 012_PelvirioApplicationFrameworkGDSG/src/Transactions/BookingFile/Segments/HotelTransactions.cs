/*
 * Turns the hotel segments of the cached booking XML in GDSCache.GDSPNR into HotelBasic and Hotel
 * models. There are two paths: sold segments (HtlSeg) and passive ones (NonAirSeg with Type HTL).
 * Sold segments take their base fields from GetBasicHotelInfo, then rate data, then the optional
 * fields in an HtlSegOptFlds sibling. Passive segments are parsed from their free text with
 * regexes in AddPassiveHotelOptions. Both paths send coded values through SetHotelOptionalField.
 * AddContactDetails and AddHotelCancellationInformation send a structured request through
 * GDSConnector and then read GDSCache.LastStructuredResponse, so the response must be read right
 * after each send, before another request replaces it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.Galileo.Resources;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using static Pelvirio.ApplicationFramework.Shared.Helpers.ZENMETRAConfigHelper;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.Segments
{
    /// <summary>
    /// Holds no fields of its own; all input comes from the shared GDSCache and every request goes
    /// out through GDSConnector.
    /// </summary>
    public class HotelTransactions : IHotelTransactions
    {
        /// <summary>
        /// Returns one HotelBasic per HtlSeg element, in document order, with only the fields
        /// GetBasicHotelInfo fills; a booking with no hotel segments gives an empty list.
        /// </summary>
        public List<HotelBasic> GetHotelsBasic()
        {
            var hotels = new List<HotelBasic>();

            foreach (var hotelItem in GDSCache.GDSPNR.Descendants("HtlSeg"))
            {
                hotels.Add(GetBasicHotelInfo<HotelBasic>(hotelItem));
            }

            return hotels;
        }

        /// <summary>
        /// Builds full Hotel models for sold segments in several steps: base fields, then rate
        /// fields, then the contact lookup, then the optional fields, then the bed-type fallback.
        /// Later steps can overwrite values set by earlier ones.
        /// </summary>
        public List<Hotel> GetHotels()
        {
            var hotels = new List<Hotel>();

            foreach (var item in GDSCache.GDSPNR.Descendants("HtlSeg"))
            {
                var curHotel = GetBasicHotelInfo<Hotel>(item);

                // Each of these rate elements is read with .Value directly, so a segment must
                // carry all of them or the whole call throws.
                curHotel.MultiLevelRateCode = item.Element("MultiLevelRateCode").Value;
                // Sold segments pass false as the last Money argument, while the passive path
                // passes the segment's IsPassive value.
                curHotel.Rate = new Money(item.Element("RateAmt").Value, item.Element("Currency").Value, item.Element("RateDecPos").Value, false);
                curHotel.RateChangesDuringStay = item.Element("RateChgInd").Value == "Y";
                curHotel.RateGuaranteeCode = item.Element("RateTypeSold").Value;
                // These start as empty strings so that a later optional field (NR or XA for the
                // cancellation text, W for the confirmation) is the only thing that gives them
                // content.
                curHotel.RoomCancellationInformation = "";
                curHotel.RateDuration = "";
                curHotel.RoomRateCode = item.Element("RateCode").Value;
                curHotel.WrittenConfirmation = "";

                // Runs before the optional fields, so the description lookup uses the
                // PropertyNumber from GetBasicHotelInfo. A P field read below changes
                // PropertyNumber only after the lookup has been made.
                AddContactDetails(curHotel);

                // The optional fields sit in the next sibling element, not inside the segment. For
                // the last segment NextNode is null, and the ?. check then skips the block.
                var xNextNode = (XElement)item.NextNode;

                if (xNextNode?.Name == "HtlSegOptFlds")
                {
                    // This is a lazy query, so both loops below run it again. Fields that have no
                    // Contents element are left out of both.
                    var fields = xNextNode.Element("FldAry").Elements("Fld").Where(se => se.Element("Contents") != null);

                    foreach (var optionField in fields)
                    {
                        // Every field is first routed by its ID. Codes that SetHotelOptionalField
                        // does not handle, such as EF, RN and NT, end up in AdditionalInfo.
                        SetHotelOptionalField(curHotel, optionField.Element("ID").Value, new[] { optionField.Element("Contents").Value });
                    }

                    // A rate breakdown entry is an EF field (effective date) directly followed by
                    // an RN field (amount), with an optional NT field (number of days) after that.
                    // NextNode walks the raw sibling order, so the RN field must come right after
                    // the EF field.
                    foreach (var ratefield in fields.Where(field => field.Element("ID").Value == "EF"))
                    {
                        var nextField = (XElement)ratefield.NextNode;

                        if (nextField?.Element("ID").Value == "RN")
                        {
                            var newHotelBreakdown = new HotelRateBreakdown
                            {
                                EffectiveDate = DateTimeConverter.ConvertHostFormat(ratefield.Element("Contents").Value)
                            };

                            // The breakdown amount takes the currency and decimal places of the
                            // segment rate set above, because the RN field carries only a number.
                            newHotelBreakdown.RateAmount = new Money(nextField.Element("Contents").Value, curHotel.Rate.Currency, curHotel.Rate.NumDecimalPlacesForCurrency.ToString()); ;

                            var thirdField = (XElement)nextField.NextNode;

                            if (thirdField?.Element("ID").Value == "NT")
                            {
                                // A valid NT sets ExpireDate to the effective date plus that many
                                // days; for example, an NT of 3 gives a date three days later. A
                                // non-numeric NT leaves ExpireDate unset but the entry is still
                                // added.
                                if (short.TryParse(thirdField.Element("Contents").Value, out short expireInDays))
                                {
                                    newHotelBreakdown.ExpireDate = newHotelBreakdown.EffectiveDate.AddDays(expireInDays);
                                }
                            }

                            curHotel.RateBreakdown.Add(newHotelBreakdown);
                            // Set once at least one EF/RN pair is found; it stays false when the
                            // segment has no breakdown.
                            curHotel.RateBreakdownProvidedByGDS = true;
                        }
                    }
                }

                // If no BT field gave a bed type, the first three characters of the rate code are
                // used instead; for example, "A1KRAC" gives "A1K". Codes shorter than three
                // characters are left alone.
                if (string.IsNullOrEmpty(curHotel.RoomBedType) && !string.IsNullOrEmpty(curHotel.RoomRateCode) && curHotel.RoomRateCode.Length >= 3)
                {
                    curHotel.RoomBedType = curHotel.RoomRateCode.Substring(0, 3);
                }

                hotels.Add(curHotel);
            }

            return hotels;
        }

        /// <summary>
        /// Fills name, phone, fax, check-in and check-out times, and address from a live hotel
        /// description request. The answer is read from GDSCache.LastStructuredResponse right after
        /// the send.
        /// </summary>
        private void AddContactDetails(Hotel hotel)
        {
            // With no property number nothing is requested, and the hotel's existing Address is
            // kept unchanged.
            if (string.IsNullOrEmpty(hotel.PropertyNumber))
            {
                return;
            }

            // A stay whose start time has already passed is requested for tomorrow's date instead.
            // The segment's own dates are still used below when the times are applied.
            var startDate = hotel.StartDateTime < DateTime.Now ? DateTime.Now.AddDays(1) : hotel.StartDateTime;
            var retAddress = new Address();

            // The request template is filled with the date as yyyyMMdd and the property number.
            GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.HotelDescription_NoKeywords, startDate.ToString("yyyyMMdd"), hotel.PropertyNumber));

            // If the description header holds a HotelError, no detail is copied. The hotel then
            // receives an empty Address at the end.
            if (!GDSCache.LastStructuredResponse.RawResponse.Descendants("HotelDescHeader").Descendants("HotelError").Any())
            {
                // Only the first HotelDescHeader in the response is read.
                var header = GDSCache.LastStructuredResponse.RawResponse.Descendants("HotelDescHeader").First().Element("HeaderDesc");
                var propertyInfo = GDSCache.LastStructuredResponse.RawResponse.Descendants("HotelDescHeader").First().Element("PropertyGResp");

                // A name that came from the segment is kept, but LongName always takes the name
                // from the description.
                if (string.IsNullOrEmpty(hotel.Name))
                {
                    hotel.Name = header.Element("Name").Value;
                }

                hotel.LongName = header.Element("Name").Value;
                hotel.PhoneNumber = propertyInfo.Element("PPhone").Value;
                hotel.FaxNumber = propertyInfo.Element("PFAX").Value;

                // If the response has no check-in or check-out time, "00:00" is used. The value is
                // converted from 12-hour to 24-hour form before it is joined to the date.
                var curArrivalTime = propertyInfo.Element("StartTm") != null ? propertyInfo.Element("StartTm").Value : "00:00";
                var curDepartureTime = propertyInfo.Element("EndTm") != null ? propertyInfo.Element("EndTm").Value : "00:00";

                // Only the time of day changes here; the date part comes from the segment's
                // existing StartDateTime and EndDateTime.
                hotel.StartDateTime = DateTimeConverter.ConvertLongHostFormat(hotel.StartDateTime.ToString("yyyyMMdd"), DateTimeConverter.Convert12HrTimeTo24hrTime(curArrivalTime));
                hotel.EndDateTime = DateTimeConverter.ConvertLongHostFormat(hotel.EndDateTime.ToString("yyyyMMdd"), DateTimeConverter.Convert12HrTimeTo24hrTime(curDepartureTime));

                // Each Address element is split on '@' and empty pieces are dropped. For example,
                // "1 MAIN ST@@CITY" gives the two lines "1 MAIN ST" and "CITY".
                foreach (var addressLines in GDSCache.LastStructuredResponse.RawResponse.Descendants("HotelDescHeader").Descendants("FreeFormAddr").Descendants("AddressAry").Descendants("Address"))
                {
                    addressLines.Value.Split(new[] { '@' }, StringSplitOptions.RemoveEmptyEntries).ToList().ForEach(isl =>
                    {
                        retAddress.AddressData.Add(isl);
                    });
                }
            }

            // Assigned on both the success path and the error path, so after a lookup the hotel's
            // address is whatever this request produced.
            hotel.Address = retAddress;
        }

        public void AddHotelDetailedInformation(Hotel hotel)
        {
            if (hotel.Source != "GDS")
            {
                return;
            }
        }

        /// <summary>
        /// Applies only to hotels whose Source is "GDS". It requests the description with a third
        /// template argument of "CANC" and uses the segment start date as it is, without moving a
        /// past date to tomorrow as AddContactDetails does.
        /// </summary>
        public void AddHotelCancellationInformation(Hotel hotel)
        {
            if (hotel.Source != "GDS")
            {
                return;
            }

            var query = XMLQueriesStandard.HotelDescription;
            var startDate = hotel.StartDateTime;
            GDSConnector.SendStructuredEntry(string.Format(query, startDate.ToString("yyyyMMdd"), hotel.PropertyNumber, "CANC"));

            // When the response holds several names, the last one becomes LongName.
            foreach (var headerInfo in GDSCache.LastStructuredResponse.RawResponse.Descendants("HeaderDesc").Descendants("Name"))
            {
                hotel.LongName = headerInfo.Value;
            }

            // Each DescText line is appended to the list. A second call on the same hotel appends
            // the lines again.
            foreach (var cancelInfo in GDSCache.LastStructuredResponse.RawResponse.Descendants("KeywordDesc").Descendants("DescText"))
            {
                hotel.ServiceCancellationInformation.Add(cancelInfo.Value);
            }
        }

        public void AddHotelRoomDescription(Hotel hotel)
        {
        }

        /// <summary>
        /// Builds Hotel models from passive NonAirSeg elements whose Type is HTL. Most detail comes
        /// from parsing the segment's free text.
        /// </summary>
        public List<Hotel> GetPassiveHotels()
        {
            var hotels = new List<Hotel>();

            foreach (var passiveHotel in GDSCache.GDSPNR.Descendants("NonAirSeg").Where(nas => nas.Element("Type").Value == "HTL"))
            {
                // NumberOfRooms is read from NumPersons. NumberOfOccupants counts every FNameInfo
                // element in the whole booking, not only the names tied to this segment.
                var htl = new Hotel
                {
                    OrigNumber = Convert.ToInt32(passiveHotel.Element("SegNum").Value),
                    OrigData = passiveHotel.Element("Text").Value,
                    StartDateTime = DateTimeConverter.ConvertLongHostFormat(passiveHotel.Element("StartDt").Value),
                    StartPoint = passiveHotel.Element("StartPt").Value,
                    Status = new Status
                    {
                        Code = passiveHotel.Element("Status").Value
                    },
                    Vendor = new Vendor
                    {
                        Code = passiveHotel.Element("Vnd").Value,
                        Type = Vendor.VendorType.Hotel
                    },
                    IsPassive = true,
                    EndDateTime = DateTimeConverter.ConvertLongHostFormat(passiveHotel.Element("EndDt").Value),
                    NumberOfRooms = Convert.ToInt32(passiveHotel.Element("NumPersons").Value),
                    NumberOfOccupants = GDSCache.GDSPNR.Descendants("FNameInfo").Count()
                };

                // Runs after the object is built, because the parsed options fill fields that the
                // checks below depend on: RoomRateCode, Status and PropertyNumber.
                AddPassiveHotelOptions(passiveHotel.Element("Text").Value, htl);

                if (string.IsNullOrEmpty(htl.RoomBedType) && !string.IsNullOrEmpty(htl.RoomRateCode) && htl.RoomRateCode.Length >= 3)
                {
                    htl.RoomBedType = htl.RoomRateCode.Substring(0, 3);
                }

                // The live description lookup is made only for status MK with a property number.
                // It replaces any Address built from a W field and sets new times on the start and
                // end dates.
                if (htl.Status.Code == "MK" && !string.IsNullOrEmpty(htl.PropertyNumber))
                {
                    AddContactDetails(htl);
                }

                // Compares the current local time with the segment's end, after any time-of-day
                // change made by AddContactDetails.
                htl.IsPast = DateTime.Now > htl.EndDateTime;

                hotels.Add(htl);
            }

            return hotels;
        }

        /// <summary>
        /// Parses the passive segment text into hotel fields and, when needed, turns the vendor
        /// into an airline vendor.
        /// </summary>
        private static void AddPassiveHotelOptions(string item, Hotel htl)
        {
            // Finds the text that follows "/H-" or "/P-", made of upper-case letters, digits,
            // spaces, dots and hyphens; for example, "/H-GRAND PLAZA/" gives "GRAND PLAZA". The
            // pattern may match zero characters, so Success only shows that one of those tags is
            // present.
            var hotelNameMatch = Regex.Match(item, "(?<HotelName>(?<=(\\/H-|\\/P-))[0-9A-Z\\s\\.\\-]*)");
            // The option pattern is fetched by key. Each match may fill several of the named
            // groups checked below, and a later match overwrites an earlier one for the same
            // field.
            var passiveOptions = Regex.Matches(item, RegExFromSOA("Travelport_HotelPassiveOptions"));

            foreach (Match option in passiveOptions)
            {
                if (option.Groups["RoomRateCode"].Success)
                {
                    SetHotelOptionalField(htl, "NAV-RRC", option.Groups["RoomRateCode"].Value);
                }
                if (option.Groups["BookingReasonCode"].Success)
                {
                    SetHotelOptionalField(htl, "BC", option.Groups["BookingReasonCode"].Value);
                }
                if (option.Groups["CorporateID"].Success)
                {
                    SetHotelOptionalField(htl, "CD", option.Groups["CorporateID"].Value);
                }
                if (option.Groups["ConfirmationNumber"].Success)
                {
                    SetHotelOptionalField(htl, "CF", option.Groups["ConfirmationNumber"].Value);
                }
                if (option.Groups["CommissionInfo"].Success)
                {
                    SetHotelOptionalField(htl, "CM", option.Groups["CommissionInfo"].Value);
                }
                if (option.Groups["CribOrCot"].Success)
                {
                    SetHotelOptionalField(htl, "CR", option.Groups["CribOrCot"].Value);
                }
                if (option.Groups["ExtaChild"].Success)
                {
                    SetHotelOptionalField(htl, "EC", option.Groups["ExtaChild"].Value);
                }
                if (option.Groups["ExtraAdult"].Success)
                {
                    SetHotelOptionalField(htl, "EX", option.Groups["ExtraAdult"].Value);
                }
                if (option.Groups["FrequentGuest"].Success)
                {
                    SetHotelOptionalField(htl, "FG", option.Groups["FrequentGuest"].Value);
                }
                if (option.Groups["FrequentTraveller"].Success)
                {
                    SetHotelOptionalField(htl, "FT", option.Groups["FrequentTraveller"].Value);
                }
                if (option.Groups["Guarantee"].Success)
                {
                    SetHotelOptionalField(htl, "G", option.Groups["Guarantee"].Value);
                }
                if (option.Groups["HotelName"].Success)
                {
                    SetHotelOptionalField(htl, "H", option.Groups["HotelName"].Value);
                }
                if (option.Groups["CustomerID"].Success)
                {
                    SetHotelOptionalField(htl, "ID", option.Groups["CustomerID"].Value);
                }
                if (option.Groups["InclusiveTour"].Success)
                {
                    SetHotelOptionalField(htl, "IT", option.Groups["InclusiveTour"].Value);
                }
                if (option.Groups["CustomerName"].Success)
                {
                    SetHotelOptionalField(htl, "NM", option.Groups["CustomerName"].Value);
                }
                if (option.Groups["RoomMasterCode"].Success)
                {
                    SetHotelOptionalField(htl, "P", option.Groups["RoomMasterCode"].Value);
                }
                if (option.Groups["RoomRateCodeMK"].Success)
                {
                    SetHotelOptionalField(htl, "R", option.Groups["RoomRateCodeMK"].Value);
                }
                if (option.Groups["RollAwayAdult"].Success)
                {
                    SetHotelOptionalField(htl, "RA", option.Groups["RollAwayAdult"].Value);
                }
                if (option.Groups["RateAccessCode"].Success)
                {
                    SetHotelOptionalField(htl, "RAC", option.Groups["RateAccessCode"].Value);
                }
                if (option.Groups["RollAwayChild"].Success)
                {
                    SetHotelOptionalField(htl, "RC", option.Groups["RollAwayChild"].Value);
                }
                if (option.Groups["RateCodeGuarantee"].Success)
                {
                    SetHotelOptionalField(htl, "RG", option.Groups["RateCodeGuarantee"].Value);
                }
                if (option.Groups["RateOverride"].Success)
                {
                    // RateOverride only decides whether the field is set; the amount and currency
                    // come from the separate ROAmount and ROCurrency groups. RQ works the same way
                    // with RQAmount and RQCurrency.
                    SetHotelOptionalField(htl, "RT", option.Groups["ROAmount"].Value, option.Groups["ROCurrency"].Value);
                }
                if (option.Groups["RateQuote"].Success)
                {
                    SetHotelOptionalField(htl, "RQ", option.Groups["RQAmount"].Value, option.Groups["RQCurrency"].Value);
                }
                if (option.Groups["SpecialInformation"].Success)
                {
                    SetHotelOptionalField(htl, "SI", option.Groups["SpecialInformation"].Value);
                }
                if (option.Groups["WrittenConfirmation"].Success)
                {
                    // The second value is the text "True" or "False". SetHotelOptionalField
                    // compares it with true.ToString(): when a hotel name tag is present, every W
                    // piece is treated as address; otherwise the first piece becomes the hotel
                    // name.
                    SetHotelOptionalField(
                        htl,
                        "W",
                        option.Groups["WrittenConfirmation"].Value,
                        hotelNameMatch.Success.ToString());
                }
            }

            // If the text has no hotel name tag and the vendor code matches the configured
            // pattern, the vendor is treated as an airline. The whole segment text then becomes
            // the address.
            if (!hotelNameMatch.Success && Regex.Match(htl.Vendor.Code, RegExFromSOA("HotelPassiveAirlineProvidedVendors")).Success)
            {
                htl.Vendor = new Vendor
                {
                    Code = htl.Vendor.Code,
                    Type = Vendor.VendorType.Airline
                };
                // Reads Name from the Vendor object just created with only Code and Type set.
                htl.Name = htl.Vendor.Name + " - Hotel";
                htl.LongName = htl.Vendor.Name + " - provided Hotel";
                htl.Address.AddressData = new List<string> { htl.OrigData };
            }
        }

        /// <summary>
        /// Maps a field code to one property of the hotel. Most codes use only fieldValues[0]; RT
        /// and RQ also need fieldValues[1] as the currency, and W needs it as the name flag. Any
        /// exception, such as a non-numeric count, a missing second value or a null Rate, is
        /// caught, so only that field is skipped and the caller goes on.
        /// </summary>
        private static void SetHotelOptionalField(Hotel htl, string fieldName, params string[] fieldValues)
        {
            try
            {
                switch (fieldName)
                {
                    case "AGT":
                        htl.AgentOverride = fieldValues[0];
                        break;
                    case "BC":
                        htl.BookingReasonCode = fieldValues[0];
                        break;
                    case "BS":
                        htl.BookingSource = fieldValues[0];
                        break;
                    case "BT":
                        htl.RoomBedType = fieldValues[0];
                        break;
                    case "CD":
                        htl.CorporateID = fieldValues[0];
                        break;
                    case "CF":
                        htl.ConfirmationNumber = fieldValues[0];
                        break;
                    case "CM":
                        htl.CommissionInformation = fieldValues[0];
                        break;
                    case "CP":
                        htl.CommissionPercentage = Convert.ToDecimal(fieldValues[0]);
                        break;
                    case "CR":
                        htl.CribOrCotRequested = fieldValues[0];
                        break;
                    case "DR":
                        // Pieces separated by " ** " become separate description lines; for
                        // example, "KING BED ** CITY VIEW" gives "KING BED" and "CITY VIEW".
                        var roomDescription = fieldValues[0].Replace(" ** ", "^").Split('^');
                        htl.RoomDescription = roomDescription.ToList(); break;
                    case "EC":
                        htl.ExtraChildrenExistingBedding = Convert.ToInt32(fieldValues[0]);
                        break;
                    case "EX":
                        htl.ExtraAdultsExistingBedding = Convert.ToInt32(fieldValues[0]);
                        break;
                    case "FG":
                        htl.FrequentGuestNumber = fieldValues[0];
                        break;
                    case "FT":
                        htl.FrequentTraveller = fieldValues[0];
                        break;
                    // G and GT both set the same Guarantee property.
                    case "G":
                    case "GT":
                        htl.Guarantee = fieldValues[0];
                        break;
                    case "H":
                        htl.Name = fieldValues[0];
                        break;
                    case "ID":
                        htl.CustomerID = fieldValues[0];
                        break;
                    case "IT":
                        htl.InclusiveTour = fieldValues[0];
                        break;
                    case "MI":
                        var mealIncluded = fieldValues[0];
                        // Expects exactly three Y/N flags, for breakfast, lunch and dinner; for
                        // example, "YNY" marks breakfast and dinner. Any other length changes
                        // nothing.
                        if (mealIncluded.Length == 3)
                        {
                            htl.RateMealIncludedBreakfast = mealIncluded.Substring(0, 1) == "Y";
                            htl.RateMealIncludedLunch = mealIncluded.Substring(1, 1) == "Y";
                            htl.RateMealIncludedDinner = mealIncluded.Substring(2, 1) == "Y";
                        }
                        break;
                    case "MC":
                        htl.OTA_MealPlanCode = fieldValues[0];
                        break;
                    case "NAV-RRC":
                        htl.RoomRateCode = fieldValues[0];
                        break;
                    case "NF":
                        htl.CustomerFirstName = fieldValues[0];
                        break;
                    case "NL":
                        htl.CustomerLastName = fieldValues[0];
                        break;
                    case "NM":
                        htl.CustomerName = fieldValues[0];
                        break;
                    case "NR":
                        // Only "Y" sets the text; any other value leaves the earlier cancellation
                        // information as it is.
                        if (fieldValues[0] == "Y") { htl.RoomCancellationInformation = "NON REFUNDABLE"; }
                        break;
                    case "P":
                        htl.PropertyNumber = fieldValues[0];
                        break;
                    case "R":
                        htl.RoomRateCode = fieldValues[0];
                        break;
                    case "RA":
                        htl.RollAwayBedAdult = Convert.ToInt32(fieldValues[0]);
                        break;
                    case "RAC":
                        htl.MultiLevelRateCode = fieldValues[0];
                        break;
                    case "RC":
                        htl.RollAwayBedChild = Convert.ToInt32(fieldValues[0]);
                        break;
                    case "RG":
                        htl.RateGuaranteeCode = fieldValues[0];
                        break;
                    case "RT":
                        // An empty string is passed for the decimal places, because the rate in
                        // the passive text comes with its own currency.
                        htl.Rate = new Money(fieldValues[0], fieldValues[1], string.Empty, (bool)htl.IsPassive);
                        break;
                    case "RQ":
                        htl.RateQuoted = new Money(fieldValues[0], fieldValues[1], string.Empty, (bool)htl.IsPassive);
                        break;
                    case "RV":
                        htl.OTA_RoomViewTypeCode = fieldValues[0];
                        break;
                    case "SC":
                        // Replaces any earlier surcharges with a single entry in the rate's
                        // currency. If no rate is set yet, the currency and decimal places are
                        // null.
                        htl.Surcharges = new List<Money>() { new Money(fieldValues[0], htl.Rate?.Currency, htl.Rate?.NumDecimalPlacesForCurrency.ToString(), (bool)htl.IsPassive) };
                        break;
                    case "SI":
                        htl.SpecialInformation = fieldValues[0];
                        break;
                    case "SM":
                        htl.SmokingPermitted = fieldValues[0] == "Y";
                        break;
                    case "TR":
                        // The amount and currency are taken from the text with a configured
                        // pattern; if the text does not match, ApproximateTotal and its flag stay
                        // unset.
                        var currencyAmount = Regex.Match(fieldValues[0], RegExFromSOA("Travelport_CurrencyAmount"));

                        if (currencyAmount.Success)
                        {
                            var currency = currencyAmount.Groups["Currency"].Value;
                            // The rate's decimal places are used only when the total is in the
                            // same currency as the rate; otherwise the decimal places are left
                            // empty.
                            htl.ApproximateTotal = new Money(
                                currencyAmount.Groups["Amount"].Value,
                                currency,
                                currency == htl.Rate.Currency ? htl.Rate.NumDecimalPlacesForCurrency.ToString() : string.Empty,
                                (bool)htl.IsPassive
                            );
                            htl.ApproximateTotalProvidedByGDS = true;
                        }
                        break;
                    case "TT":
                        htl.TotalTaxes = new Money(fieldValues[0], htl.Rate.Currency, htl.Rate.NumDecimalPlacesForCurrency.ToString(), (bool)htl.IsPassive);
                        break;
                    case "W":
                        var writtenConfirmation = fieldValues[0];
                        // Pieces are split on '@' when the text contains one, otherwise on '*'.
                        var writtenConfirmationSplit = writtenConfirmation.Contains("@")
                            ? writtenConfirmation.Split('@')
                            : writtenConfirmation.Split('*');

                        if (fieldValues[1] == true.ToString())
                        {
                            if (writtenConfirmationSplit.Length > 0)
                            {
                                htl.Address.AddressData = new List<string>();

                                for (int i = 0; i < writtenConfirmationSplit.Length; i++)
                                {
                                    if (!string.IsNullOrEmpty(writtenConfirmationSplit[i]))
                                    {
                                        // A piece starting with "P/" is taken as the postcode,
                                        // with the prefix removed; for example, "P/X1" gives "X1".
                                        // It is not added to the address lines.
                                        if (writtenConfirmationSplit[i].StartsWith("P/"))
                                        {
                                            htl.Address.PostCode = writtenConfirmationSplit[i].Remove(0, 2);
                                        }
                                        else
                                        {
                                            htl.Address.AddressData.Add(writtenConfirmationSplit[i]);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The first piece becomes the hotel name. Because the loop below
                            // starts at index 0, it is also kept as the first address line when
                            // there are further pieces.
                            htl.Name = writtenConfirmationSplit[0];

                            if (writtenConfirmationSplit.Length > 1)
                            {
                                htl.Address.AddressData = new List<string>();

                                for (int i = 0; i < writtenConfirmationSplit.Length; i++)
                                {
                                    if (!string.IsNullOrEmpty(writtenConfirmationSplit[i]))
                                    {
                                        if (writtenConfirmationSplit[i].StartsWith("P/"))
                                        {
                                            htl.Address.PostCode = writtenConfirmationSplit[i].Remove(0, 2);
                                        }
                                        else
                                        {
                                            htl.Address.AddressData.Add(writtenConfirmationSplit[i]);
                                        }
                                    }
                                }
                            }
                        }

                        // Only the last piece is checked for a TEL or PH number. For example, "TEL
                        // 0123" gives the phone "0123", and that piece is removed from the address
                        // lines.
                        var phoneNumberMatch = Regex.Match(writtenConfirmationSplit.Last(), "(TEL|PH)[\\-\\:\\x20]?(?<Telephone>[\\+\\d\\x20\\-]+)");

                        if (phoneNumberMatch.Success)
                        {
                            htl.PhoneNumber = phoneNumberMatch.Groups["Telephone"].Value;
                            htl.Address.AddressData.Remove(writtenConfirmationSplit.Last());
                        }
                        break;
                    case "XA":
                        // The cancel-by time is turned into text made of the day, month
                        // abbreviation, two-digit year and 24-hour time.
                        var noonDate = DateTimeConverter.ConvertHostFormat(fieldValues[0], false);
                        htl.RoomCancellationInformation = $"Cancel by {noonDate:ddMMMyy HH:mm}";
                        break;
                    case "XN":
                        // For example, "2" gives "Cancel Penalty 2 Night(s)".
                        htl.RoomCancellationDescription = "Cancel Penalty " + fieldValues[0] + " Night(s)";
                        break;
                    // Codes with no case are kept as AdditionalInfo entries, holding the code and
                    // its first value, rather than being dropped.
                    default:
                        htl.AdditionalInfo.Add(
                            new AdditionalInfo
                            {
                                Id = fieldName,
                                Data = fieldValues[0]
                            });
                        break;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Shared by both segment-list methods; the type constraint lets the same element mapping
        /// fill either HotelBasic or Hotel. Every element read with .Value must be present, or the
        /// call throws.
        /// </summary>
        private T GetBasicHotelInfo<T>(XElement item) where T : HotelBasic, new()
        {
            // PropertyNumber prefers RoomMasterAlphaNumID, falls back to HtlPropNum, and is null
            // when neither element exists. A null PropertyNumber makes AddContactDetails skip the
            // lookup.
            var retval = new T
            {
                OrigNumber = Convert.ToInt32(item.Element("SegNum").Value),
                StartDateTime = DateTimeConverter.ConvertLongHostFormat(item.Element("StartDt").Value),
                StartPoint = item.Element("Pt").Value,
                Status = new Status { Code = item.Element("Status").Value },
                Vendor = new Vendor { Code = item.Element("HtlV").Value, Type = Vendor.VendorType.Hotel },
                ConfirmationNumber = item.Element("ConfNum").Value,
                EndDateTime = DateTimeConverter.ConvertLongHostFormat(item.Element("EndDt").Value),
                Name = item.Element("PropName").Value,
                NumberOfOccupants = Convert.ToInt32(item.Element("NumPersons").Value),
                NumberOfNights = Convert.ToInt32(item.Element("NumNights").Value),
                NumberOfRooms = Convert.ToInt32(item.Element("NumRooms").Value),
                PropertyNumber = (item.Element("RoomMasterAlphaNumID") != null ? item.Element("RoomMasterAlphaNumID").Value : item.Element("HtlPropNum")?.Value)
            };

            // Compares the current local time with the segment's end date, so a stay that ends
            // today counts as past once that time is reached.
            retval.IsPast = DateTime.Now > retval.EndDateTime;

            return retval;
        }
    }
}
