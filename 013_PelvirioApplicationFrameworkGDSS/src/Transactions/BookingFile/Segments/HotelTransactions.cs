/*
 * Turns the hotel segments of the cached reservation XML (GDSCache.GDSPNR) into HotelBasic or
 * Hotel models, and can enrich them with a live hotel-details request. GetHotelsBasic, GetHotels
 * and GetPassiveHotels pick hotel segments by their LineStatus, whether or not it is "GK".
 * GetBasicHotelInfo fills the shared fields. For full Hotel objects, GetCommonHotels then adds
 * room, rate, additional-information and special-preference data in a fixed order. When the
 * segment carries a Product element, the product-details step sends a details request through
 * GDSConnector, possibly several times, and reads the answer back from the shared
 * GDSCache.LastStructuredResponse. RetryCounter bounds those resends and is reset for each hotel.
 * Several steps write the cancellation text, and the last step that finds data decides the final
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.GDS.Sabre.Resources;
using Pelvirio.ApplicationFramework.Models.GDS;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.Helpers;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.Segments
{
    /// <summary>
    /// Hotel transactions for the Sabre system
    /// </summary>
    public class HotelTransactions : IHotelTransactions
    {
        /// <summary>
        /// Returns basic hotel information returned by an ignore activate of a PNR.
        /// </summary>
        /// <returns>List of HotelBasic information objects with segment number</returns>
        public List<HotelBasic> GetHotelsBasic()
        {
            var hotels = new List<HotelBasic>();

            // Selects the Hotel elements themselves, not their parent Segment elements, because
            // only the basic fields are needed here. Segments whose reservation LineStatus is "GK"
            // are left out; GetPassiveHotels selects exactly those instead.
            var resHotels = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation").Descendants(GDSCache.SNSGetRes + "Segments").Descendants(GDSCache.SNSGetRes + "Segment")
                                        .Descendants(GDSCache.SNSGetRes + "Hotel").Where(h => h.Element(GDSCache.SNSOpenRes + "Reservation")?.Element(GDSCache.SNSOpenRes + "LineStatus").Value != "GK");

            // Only the basic mapping runs, so no room, rate or product parsing happens here and no
            // details request is sent.
            foreach (var item in resHotels)
                hotels.Add(GetBasicHotelInfo<HotelBasic>(item));

            return hotels;
        }

        /// <summary>
        /// Returns all Hotels booked
        /// </summary>
        /// <returns>List os Hotel  objects</returns>
        public List<Hotel> GetHotels()
        {
            // Selects whole Segment elements rather than their Hotel children, because
            // GetCommonHotels also needs the sibling Product element. The filter keeps segments
            // that have a Hotel child whose LineStatus is anything other than "GK".
            var hotelSegments = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation")
                .Descendants(GDSCache.SNSGetRes + "Segments").Descendants(GDSCache.SNSGetRes + "Segment").Where(seg => seg.Element(GDSCache.SNSGetRes + "Hotel") != null && seg.Element(GDSCache.SNSGetRes + "Hotel").Element(GDSCache.SNSOpenRes + "Reservation").Element(GDSCache.SNSOpenRes + "LineStatus").Value != "GK");

            List<Hotel> hotels = new List<Hotel>();

            foreach (var hotelSegment in hotelSegments)
            {
                // Each call can send one or more details requests over the connector, so the time
                // this loop takes grows with the number of hotel segments.
                Hotel hotel = GetCommonHotels(hotelSegment);

                // GetCommonHotels returns null only for a null node, which the enumerated segments
                // here are not, so the check only guards that contract.
                if (hotel != null)
                {
                    hotels.Add(hotel);
                }
            }

            return hotels;
        }

        /// <summary>
        /// Not supported for this system
        /// </summary>
        /// <param name="hotel">The <see cref="Hotel"/> object to get detailed information for</param>
        public void AddHotelDetailedInformation(Hotel hotel)
        {
            // Always throws, so callers must treat detailed information as unavailable for this
            // system rather than call this method.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Add hotel cancellation policy (or empty string if no policy) to hotel object
        /// </summary>
        /// <param name="hotel">hotel to fill cancellation policy for</param>
        public void AddHotelCancellationInformation(Hotel hotel)
        {
        }

        /// <summary>
        /// Add Room Description
        /// </summary>
        /// <param name="hotel">Hotel object to update room description info on</param>
        public void AddHotelRoomDescription(Hotel hotel)
        {
        }

        /// <summary>
        /// Gets the passive hotels from PNR
        /// </summary>
        /// <returns>List of hotel PNRs</returns>
        public List<Hotel> GetPassiveHotels()
        {
            // Same selection as GetHotels with the status test reversed: only segments whose
            // LineStatus equals "GK" are kept. Their IsPassive flag therefore comes out true from
            // GetBasicHotelInfo.
            var hotelSegments = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation")
                .Descendants(GDSCache.SNSGetRes + "Segments").Descendants(GDSCache.SNSGetRes + "Segment").Where(seg => seg.Element(GDSCache.SNSGetRes + "Hotel") != null && seg.Element(GDSCache.SNSGetRes + "Hotel").Element(GDSCache.SNSOpenRes + "Reservation").Element(GDSCache.SNSOpenRes + "LineStatus").Value == "GK");
            List<Hotel> hotels = new List<Hotel>();

            foreach (var hotelSegment in hotelSegments)
            {
                Hotel hotel = GetCommonHotels(hotelSegment);

                if (hotel != null)
                {
                    hotels.Add(hotel);
                }
            }

            return hotels;
        }

        #region [private methods]
        /// <summary>
        /// Shared field mapping for both result types; the generic constraint lets GetHotelsBasic
        /// build HotelBasic and GetCommonHotels build Hotel from the same code. The item must be
        /// the Hotel element, with a sequence attribute and a Reservation child holding
        /// TimeSpanStart; the other fields fall back to defaults. StartPoint defaults to "ZZZ", the
        /// confirmation and property numbers to empty strings, and occupants and rooms to 1. For
        /// example, NumberInParty="2" gives NumberOfOccupants 2, and a RoomType without
        /// NumberOfUnits gives NumberOfRooms 1.
        /// </summary>
        private T GetBasicHotelInfo<T>(XElement item) where T : HotelBasic, new()
        {
            var htlResInfo = item.Element(GDSCache.SNSOpenRes + "Reservation");
            // AdditionalInformation is optional, so it is read with null-conditional access and
            // the confirmation number falls back to an empty string.
            var htlAdditionalInfo = item.Element(GDSCache.SNSOpenRes + "AdditionalInformation");
            // The sequence attribute is used twice: as the numeric OrigNumber and as the value
            // behind the segment association string. A non-numeric sequence makes Convert.ToInt32
            // throw.
            var hotel = new T
            {
                OrigNumber = Convert.ToInt32(item.Attribute("sequence").Value),
                OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, item.Attribute("sequence").Value),
                StartDateTime = DateTimeConverter.ConvertHostFormat(htlResInfo.Element(GDSCache.SNSOpenRes + "TimeSpanStart").Value),
                StartPoint = htlResInfo.Element(GDSCache.SNSOpenRes + "HotelCityCode")?.Value ?? "ZZZ",
                Status = new Status { Type = Status.StatusType.AirTravel, Code = htlResInfo.Element(GDSCache.SNSOpenRes + "LineStatus")?.Value },
                Vendor = new Vendor { Type = Vendor.VendorType.Hotel, Code = htlResInfo.Element(GDSCache.SNSOpenRes + "ChainCode")?.Value },
                IsPast = item.Attribute("isPast")?.Value == "true",
                ConfirmationNumber = htlAdditionalInfo?.Element(GDSCache.SNSOpenRes + "ConfirmationNumber")?.Value ?? string.Empty,
                Name = htlResInfo.Element(GDSCache.SNSOpenRes + "HotelName")?.Value,
                NumberOfOccupants =
                    (htlResInfo.Attribute("NumberInParty") != null) ? Convert.ToInt32(htlResInfo.Attribute("NumberInParty").Value) : 1,
                NumberOfRooms =
                    (htlResInfo.Element(GDSCache.SNSOpenRes + "RoomType") != null) ?
                    ((htlResInfo.Element(GDSCache.SNSOpenRes + "RoomType").Element(GDSCache.SNSOpenRes + "NumberOfUnits") != null) ? Convert.ToInt32(htlResInfo.Element(GDSCache.SNSOpenRes + "RoomType").Element(GDSCache.SNSOpenRes + "NumberOfUnits").Value) : 1) : 1,
                PropertyNumber = htlResInfo.Element(GDSCache.SNSOpenRes + "HotelCode")?.Value ?? string.Empty
            };

            // A duration is read before the end date because it serves both as NumberOfNights and
            // as a fallback for the end date.
            var htlTimeSpanDuration = htlResInfo.Element(GDSCache.SNSOpenRes + "TimeSpanDuration");

            // Without TimeSpanDuration, NumberOfNights keeps the default value of the model.
            if (htlTimeSpanDuration != null)
            {
                hotel.NumberOfNights = Convert.ToInt32(htlTimeSpanDuration.Value);
            }

            // The end date is chosen in this order: an explicit TimeSpanEnd, then the start plus
            // the number of nights, then the start plus one day. For example, with no TimeSpanEnd
            // and a duration of 3, a stay starting on the 10th ends on the 13th.
            if (htlResInfo.Element(GDSCache.SNSOpenRes + "TimeSpanEnd") != null)
            {
                hotel.EndDateTime = DateTimeConverter.ConvertHostFormat(htlResInfo.Element(GDSCache.SNSOpenRes + "TimeSpanEnd").Value);
            }
            else if (htlTimeSpanDuration != null)
            {
                hotel.EndDateTime = hotel.StartDateTime.AddDays(hotel.NumberOfNights);
            }
            else
            {
                hotel.EndDateTime = hotel.StartDateTime.AddDays(1);
            }

            // Trailing hyphens are stripped from the confirmation number, so "ABC123--" becomes
            // "ABC123". Because the initializer defaults the value to an empty string, this call
            // never sees null.
            hotel.ConfirmationNumber = hotel.ConfirmationNumber.TrimEnd('-');

            // Passiveness is derived from the status code rather than from the caller, so
            // GetHotels results have IsPassive false and GetPassiveHotels results have it true.
            hotel.IsPassive = hotel.Status.Code == "GK";

            return hotel;
        }

        /// <summary>
        /// Builds a full Hotel from a Segment element, and the order of the steps matters. Room
        /// info sets RoomRateCode, and rate info sets the client and access codes; the details
        /// request later uses both. Additional info creates the Address, which the lodging path
        /// then clears and refills. Special preferences and product details can overwrite the
        /// cancellation text written before them.
        /// </summary>
        private Hotel GetCommonHotels(XElement hotelSegmentNode)
        {
            if (hotelSegmentNode == null)
            {
                return null;
            }

            // Hotel and Product are siblings under the Segment. Hotel is passed to the basic
            // mapping; Product decides whether details are looked up.
            XElement hotelElement = hotelSegmentNode.Element(GDSCache.SNSGetRes + "Hotel");
            XElement prodElement = hotelSegmentNode.Element(GDSCache.SNSGetRes + "Product");

            // The basic mapping runs first, so the later steps can rely on StartDateTime,
            // EndDateTime, NumberOfOccupants and PropertyNumber already being set.
            Hotel hotel = GetBasicHotelInfo<Hotel>(hotelElement);

            XElement htlResInfo = hotelElement.Element(GDSCache.SNSOpenRes + "Reservation");

            // The four enrichment steps all need the Reservation element, so they run only when it
            // exists.
            if (htlResInfo != null)
            {

              GetCommonHotels_RoomInfo(hotel, htlResInfo, hotelElement);

              GetCommonHotels_RateInfo(hotel, htlResInfo);

              GetCommonHotels_AdditionalInfo(hotel, hotelElement);

              GetCommonHotels_SpecialPrefs(hotel, htlResInfo);
            }

            // A Product element means the booking has product details. A Lodging child selects the
            // richer lodging parser, and anything else takes the plain hotel-policy parser. Both
            // end by sending a details request.
            if (prodElement != null)
            {
                // Activated in the calling code base back on to the PNR.  We need to determine if we have a CSL or non-CSL rate plan hotel.  Let's use the element specific GetProductDetails element.                    

                if (prodElement.Element(GDSCache.SNSOpenRes + "ProductDetails").Element(GDSCache.SNSOpenRes + "Lodging") != null)
                {
                    // Lodging data supplies the property codes, address, cancellation deadline,
                    // commission, rate plan and meals before the details request is sent.
                    GetProductDetailsFromLodgingElement(hotel, prodElement);
                }
                else
                {
                    // This path only reads a hotel-level cancellation policy before the details
                    // request is sent.
                    GetProductDetailsFromHotelElement(hotel, prodElement);
                }
            }

            return hotel;
        }

        /// <summary>
        /// Picks RoomRateCode from the first source present: RoomType/ShortText, then
        /// RoomType/RoomTypeCode, then the fourth slash-separated field of SegmentText when that
        /// field is a single character. For example, a SegmentText of "A/B/C/K/X" yields "K". A
        /// fourth field of two or more characters leaves RoomRateCode unset.
        /// </summary>
        private void GetCommonHotels_RoomInfo(Hotel newHotel, XElement htlResInfo, XElement hotelElement)
        {
          XElement roomType = htlResInfo.Element(GDSCache.SNSOpenRes + "RoomType");
          if (roomType != null)
          {
            var shortText = roomType.Element(GDSCache.SNSOpenRes + "ShortText");
            var roomTypeCode = roomType.Element(GDSCache.SNSOpenRes + "RoomTypeCode");
            if (shortText != null)
            {
              newHotel.RoomRateCode = roomType.Element(GDSCache.SNSOpenRes + "ShortText").Value;
            }
            else if (roomTypeCode != null)
            {
              newHotel.RoomRateCode = roomTypeCode.Value;
            }
            else
            {
              // check something similar to HEAOM HE38Y24OCT HEADQ HERUBY DBLD/C/F1/N2//101999341/529 - hardcoded index 3
              var roomCodedatasplit = hotelElement.Element(GDSCache.SNSOpenRes + "SegmentText").Value.Split('/');
              // More than three parts are needed for index 3 to exist, so a SegmentText with fewer
              // slashes leaves the code unset.
              if (roomCodedatasplit.Count() > 3)
              {
                var theActualCode = roomCodedatasplit[3];
                if (theActualCode.Length == 1)
                {
                  // its a single character room rate code
                  newHotel.RoomRateCode = theActualCode;
                }
              }
            }

            // RoomBedType always comes from RoomTypeCode, even when ShortText supplied the rate
            // code. It is null when RoomTypeCode is absent.
            newHotel.RoomBedType = roomTypeCode?.Value;
          }
        }

        /// <summary>
        /// Fills Rate, the rate access codes, and the pricing breakdown from HotelTotalPricing. The
        /// currency code from RoomRates serves as the fallback currency for totals, taxes, fees,
        /// surcharges and rate changes whenever a value does not carry its own.
        /// </summary>
        private void GetCommonHotels_RateInfo(Hotel newHotel, XElement htlResInfo)
        {
          // Only the first RoomRates descendant is used, even if the reservation holds several.
          var rates = htlResInfo.Descendants(GDSCache.SNSOpenRes + "RoomRates").FirstOrDefault();
          if (rates != null)
          {
            try
            {
              // The configured pattern is expected to expose named groups Amount and Currency.
              // When it matches, both come from the text; otherwise the raw AmountBeforeTax text
              // and the CurrencyCode element are used as they are.
              var matchatotal =
                  Regex.Match(rates.Element(GDSCache.SNSOpenRes + "AmountBeforeTax").Value, ZENMETRAConfigHelper.RegExFromSOA("Sabre_HotelAmountCurrencyInText"));

              // Any exception here, such as a missing AmountBeforeTax or CurrencyCode element, is
              // swallowed by the catch below. Rate then stays unset and the remaining pricing
              // steps still run.
              newHotel.Rate = matchatotal.Success ? new Money { AmountAsString = matchatotal.Groups["Amount"].Value, Currency = matchatotal.Groups["Currency"].Value } : new Money { AmountAsString = rates.Element(GDSCache.SNSOpenRes + "AmountBeforeTax").Value, Currency = rates.Element(GDSCache.SNSOpenRes + "CurrencyCode").Value };
            }
            catch (Exception)
            {
              // irrespective of exception continue as there is no operation left to perform in this flow
            }
          }

          // The client identification and rate access codes read here are passed later into the
          // details request, where they become the rate plan candidate.
          var rateInfo = htlResInfo.Element(GDSCache.SNSOpenRes + "RateAccessCodeBooked");
          if (rateInfo != null)
          {
            newHotel.Rate_ClientIdentificationCode = rateInfo.Element(GDSCache.SNSOpenRes + "ClientIdentificationCode")?.Value;
            newHotel.Rate_RateAccessCode = rateInfo.Element(GDSCache.SNSOpenRes + "RateAccessCode")?.Value;
          }

          XElement totalPrice = htlResInfo.Element(GDSCache.SNSOpenRes + "HotelTotalPricing");
          if (totalPrice != null)
          {
            // currCode is null when there is no RoomRates element, so the fallback currencies
            // below can be null as well.
            string currCode = rates?.Element(GDSCache.SNSOpenRes + "CurrencyCode")?.Value;

            XElement atotalEl = totalPrice.Element(GDSCache.SNSOpenRes + "ApproximateTotal");
            if (atotalEl != null)
            {
              // The approximate total is read from the AmountAndCurrency attribute when it exists,
              // and from the element text otherwise. In both cases it falls back to the raw text
              // with currCode if the pattern fails.
              if (atotalEl.Attribute("AmountAndCurrency") != null)
              {
                var matchatotal =
                    Regex.Match(
                        atotalEl.Attribute("AmountAndCurrency").Value, ZENMETRAConfigHelper.RegExFromSOA("Sabre_HotelAmountCurrencyInText"));
                newHotel.ApproximateTotal = matchatotal.Success ? new Money { AmountAsString = matchatotal.Groups["Amount"].Value, Currency = matchatotal.Groups["Currency"].Value } : new Money { AmountAsString = atotalEl.Attribute("AmountAndCurrency").Value, Currency = currCode };
              }
              else
              {
                var matchatotal = Regex.Match(atotalEl.Value, ZENMETRAConfigHelper.RegExFromSOA("Sabre_HotelAmountCurrencyInText"));
                newHotel.ApproximateTotal = matchatotal.Success ? new Money { AmountAsString = matchatotal.Groups["Amount"].Value, Currency = matchatotal.Groups["Currency"].Value } : new Money { AmountAsString = atotalEl.Value, Currency = currCode };
              }

              // The flag is set whenever an ApproximateTotal element exists, whether or not the
              // pattern matched.
              newHotel.ApproximateTotalProvidedByGDS = true;
            }

            var totalTaxEl = totalPrice.Element(GDSCache.SNSOpenRes + "TotalTax");
            if (totalTaxEl != null)
            {
              // Each Tax element becomes one Tax entry. The amount and tax code come from the
              // Amount and TaxCode groups of a separate pattern, but the currency is always
              // currCode. Number comes from the Id attribute and defaults to 1 when that attribute
              // is missing.
              foreach (var taxItem in totalTaxEl.Elements(GDSCache.SNSOpenRes + "Tax"))
              {
                var matchatotal = Regex.Match(taxItem.Value, ZENMETRAConfigHelper.RegExFromSOA("Sabre_TaxesAmountWithCodeInText"));
                var taxMonneyObj = matchatotal.Success ? new Money { AmountAsString = matchatotal.Groups["Amount"].Value, Currency = currCode } : new Money { AmountAsString = taxItem.Value, Currency = currCode };

                newHotel.Taxes.Add(new Tax
                {
                  Value = taxMonneyObj,
                  Code = matchatotal.Success ? matchatotal.Groups["TaxCode"].Value : string.Empty,
                  Number = taxItem.Attribute("Id") != null ? Convert.ToInt32(taxItem.Attribute("Id").Value) : 1
                });
              }

              // Total Tax Element
              var totalTaxAmountAttribute = totalTaxEl.Attribute("Amount");
              // The total tax uses the same tax pattern as the individual taxes and also always
              // takes currCode as its currency.
              if (totalTaxAmountAttribute != null)
              {
                var matchatotal = Regex.Match(totalTaxAmountAttribute.Value, ZENMETRAConfigHelper.RegExFromSOA("Sabre_TaxesAmountWithCodeInText"));
                var totalTaxMoney = matchatotal.Success ? new Money { AmountAsString = matchatotal.Groups["Amount"].Value, Currency = currCode } : new Money { AmountAsString = totalTaxAmountAttribute.Value, Currency = currCode };

                newHotel.TotalTaxes = totalTaxMoney;
              }
            }

            var feesEl = totalPrice.Element(GDSCache.SNSOpenRes + "HotelFees");
            if (feesEl != null)
            {
              // Fees are read from the Amount attribute, with an empty string standing in when it
              // is missing so the regex receives no null. An optional OtherText group becomes the
              // AssociatedText. Without a match, the raw attribute, possibly null, is stored with
              // currCode.
              foreach (var feeItem in feesEl.Elements(GDSCache.SNSOpenRes + "HotelFee"))
              {
                var matchatotal = Regex.Match(feeItem.Attribute("Amount")?.Value ?? string.Empty, ZENMETRAConfigHelper.RegExFromSOA("Sabre_HotelAmountCurrencyInTextWithOtherText"));
                var feeMonneyObj = matchatotal.Success ? new Money { AmountAsString = matchatotal.Groups["Amount"].Value, Currency = matchatotal.Groups["Currency"].Value, AssociatedText = matchatotal.Groups["OtherText"].Success ? matchatotal.Groups["OtherText"].Value : "" } : new Money { AmountAsString = feeItem.Attribute("Amount")?.Value, Currency = currCode };

                newHotel.Fees.Add(new Fee
                {
                  Description = feeItem.Attribute("Description")?.Value,
                  Value = feeMonneyObj
                });
              }
            }

            var surchargesEl = totalPrice.Element(GDSCache.SNSOpenRes + "TotalSurcharge");
            if (surchargesEl != null)
            {
              foreach (var sCharge in surchargesEl.Elements(GDSCache.SNSOpenRes + "Surcharge"))
              {
                var matchatotal =
                    Regex.Match(
                        sCharge.Value, ZENMETRAConfigHelper.RegExFromSOA("Sabre_HotelAmountCurrencyInTextWithOtherText"));

                // When the pattern matches, a non-empty Currency group is used as the currency,
                // except that "VAT" and "GST" captured there are replaced by currCode. A missing
                // or empty group also falls back to currCode. Unmatched surcharges keep their raw
                // text.
                if (matchatotal.Success)
                {
                  newHotel.Surcharges.Add(new Money
                  {
                    AmountAsString = matchatotal.Groups["Amount"].Value,
                    Currency = matchatotal.Groups["Currency"].Success &&
                         !string.IsNullOrEmpty(matchatotal.Groups["Currency"].Value)
                      ? (matchatotal.Groups["Currency"].Value == "VAT" ||
                         matchatotal.Groups["Currency"].Value == "GST"
                        ? currCode
                        : matchatotal.Groups["Currency"].Value)
                      : currCode,
                    AssociatedText = matchatotal.Groups["OtherText"].Success
                      ? matchatotal.Groups["OtherText"].Value
                      : "",
                  });
                }
                else
                {
                  newHotel.Surcharges.Add(new Money
                  {
                    AmountAsString = sCharge.Value,
                    Currency = currCode
                  });
                }
              }
            }

            // Every RateChange element sets RateChangesDuringStay, even one whose Effective value
            // cannot be used. Only an Effective value that splits on '-' into exactly two parts,
            // such as "X-Y", adds a breakdown row.
            foreach (var rateChange in totalPrice.Elements(GDSCache.SNSOpenRes + "RateChange"))
            {
              newHotel.RateChangesDuringStay = true;

              var effective = rateChange.Attribute("Effective")?.Value;
              if (!string.IsNullOrEmpty(effective))
              {
                var arr = effective.Split('-');
                if (arr.Count() == 2)
                {
                  // Missing Tax or Surcharge attributes produce empty Tax and Money objects rather
                  // than nulls, so consumers of the breakdown can read them without null checks.
                  newHotel.RateBreakdown.Add(new HotelRateBreakdown
                  {
                    RateAmount = new Money
                    {
                      AmountAsString = rateChange.Attribute("Amount")?.Value,
                      Currency = currCode
                    },
                    EffectiveDate = DateTimeConverter.ConvertHostFormat(arr[0], string.Empty, true, false),
                    ExpireDate = DateTimeConverter.ConvertHostFormat(arr[1], string.Empty, true, false),
                    Tax = rateChange.Attribute("Tax") == null
                      ? new Tax()
                      : new Tax { Value = new Money { AmountAsString = rateChange.Attribute("Tax")?.Value, Currency = currCode } },
                    Surcharge = rateChange.Attribute("Surcharge") == null
                      ? new Money()
                      : new Money
                      {
                        AmountAsString = rateChange.Attribute("Surcharge")?.Value,
                        Currency = currCode
                      }
                  });

                  // The provided-by flag is set only when at least one breakdown row was actually
                  // added.
                  newHotel.RateBreakdownProvidedByGDS = true;
                }
              }
            }
          }
        }

        /// <summary>
        /// Reads commission, address, phone, fax, cancellation codes and IDs from
        /// AdditionalInformation. A new Address is always created when the element exists. This
        /// matters because the lodging path later clears and refills Address.AddressData, and when
        /// AdditionalInformation is absent Address is left as it was.
        /// </summary>
        private void GetCommonHotels_AdditionalInfo(Hotel newHotel, XElement hotelElement)
        {
          XElement htlAdditionalInfo = hotelElement.Element(GDSCache.SNSOpenRes + "AdditionalInformation");
          if (htlAdditionalInfo != null)
          {
            newHotel.CommissionInformation = htlAdditionalInfo.Element(GDSCache.SNSOpenRes + "Commission")?.Element(GDSCache.SNSOpenRes + "Text")?.Value;
            newHotel.Address = new Address();
            // Each AddressLine becomes one entry in AddressData, in document order, and the
            // ZipCode becomes PostCode.
            if (htlAdditionalInfo.Elements(GDSCache.SNSOpenRes + "Address").Any())
            {
              htlAdditionalInfo.Element(GDSCache.SNSOpenRes + "Address").Elements(GDSCache.SNSOpenRes + "AddressLine").ToList().ForEach(ae => newHotel.Address.AddressData.Add(ae.Value));
              newHotel.Address.PostCode = htlAdditionalInfo.Element(GDSCache.SNSOpenRes + "Address")?.Element(GDSCache.SNSOpenRes + "ZipCode")?.Value;
            }

            if (htlAdditionalInfo.Elements(GDSCache.SNSOpenRes + "ContactNumbers").Any())
            {
              string phoneNumber = htlAdditionalInfo.Element(GDSCache.SNSOpenRes + "ContactNumbers")?.Element(GDSCache.SNSOpenRes + "PhoneNumber")?.Value ?? string.Empty;
              XElement htlFax = htlAdditionalInfo.Element(GDSCache.SNSOpenRes + "ContactNumbers")?.Element(GDSCache.SNSOpenRes + "FaxNumber");
              // An explicit FaxNumber element wins. Otherwise a phone string containing '¥' is
              // split on it: the first part becomes the phone, and the second part, with "FAX"
              // removed and leading spaces trimmed, becomes the fax. For example, "111¥FAX 222"
              // gives phone "111" and fax "222".
              if (htlFax != null)
              {
                newHotel.PhoneNumber = phoneNumber;
                newHotel.FaxNumber = htlFax?.Value;
              }
              else if (phoneNumber.Contains("¥"))
              {
                string[] ph_fx_Parts = phoneNumber.Split('¥');
                newHotel.PhoneNumber = ph_fx_Parts[0];
                newHotel.FaxNumber = ph_fx_Parts[1].Replace("FAX", "").TrimStart();
              }
              else
              {
                newHotel.PhoneNumber = phoneNumber;
                newHotel.FaxNumber = string.Empty;
              }
            }
            else
            {
              // Without ContactNumbers both fields are set to empty strings rather than left null.
              newHotel.PhoneNumber = string.Empty;
              newHotel.FaxNumber = string.Empty;
            }

            // Each CancelPenaltyPolicyCode is matched against a configured pattern with Unit and
            // Time groups, and the resulting phrases are appended in document order. For example,
            // Unit "H" with Time "24" gives "CANCEL 24 HOURS PRIOR TO ARRIVAL". A unit outside the
            // listed letters adds nothing.
            StringBuilder sbCancel = new StringBuilder();
            foreach (var cancelPenElem in htlAdditionalInfo.Elements(GDSCache.SNSOpenRes + "CancelPenaltyPolicyCode"))
            {
              string thecode = cancelPenElem?.Value;
              if (thecode != null)
              {
                var regResult = Regex.Match(thecode, ZENMETRAConfigHelper.RegExFromSOA("Sabre_HotelCancelPolicyCode"));
                if (regResult.Success)
                {
                  switch (regResult.Groups["Unit"].Value)
                  {
                    case "A":
                      sbCancel.AppendFormat("CANCEL BY {0}AM DAY OF ARRIVAL", regResult.Groups["Time"].Value);
                      break;
                    case "P":
                      sbCancel.AppendFormat("CANCEL BY {0}PM DAY OF ARRIVAL", regResult.Groups["Time"].Value);
                      break;
                    case "I":
                      sbCancel.AppendFormat("CANCEL BY {0}00 DAY OF ARRIVAL", regResult.Groups["Time"].Value);
                      break;
                    case "H":
                      sbCancel.AppendFormat("CANCEL {0} HOURS PRIOR TO ARRIVAL", regResult.Groups["Time"].Value);
                      break;
                    case "D":
                      sbCancel.AppendFormat("CANCEL {0} DAYS PRIOR TO ARRIVAL", regResult.Groups["Time"].Value);
                      break;
                    case "W":
                      sbCancel.AppendFormat("CANCEL {0} WEEKS PRIOR TO ARRIVAL", regResult.Groups["Time"].Value);
                      break;
                    case "M":
                      sbCancel.AppendFormat("CANCEL {0} MONTHS PRIOR TO ARRIVAL", regResult.Groups["Time"].Value);
                      break;
                    default:
                      break;
                  }
                }
                else if (thecode == "CNOR" || thecode == "NOR")
                {
                  sbCancel.Append("NON REFUNDABLE");
                }
                else
                {
                  sbCancel.AppendFormat("{0} ", cancelPenElem?.Value);
                }
              }
            }

            // Trim removes the trailing space left by raw codes. Later steps may still overwrite
            // this value.
            newHotel.RoomCancellationInformation = sbCancel.ToString().Trim();
            // The customer and corporate IDs default to empty strings when the elements are
            // absent.
            newHotel.CustomerID = htlAdditionalInfo.Element(GDSCache.SNSOpenRes + "IDNumber")?.Value ?? string.Empty;
            newHotel.CorporateID = htlAdditionalInfo.Element(GDSCache.SNSOpenRes + "CorporateIDNumber")?.Value ?? string.Empty;
          }
        }

        /// <summary>
        /// Each SpecialPrefs Text that matches the configured cancellation pattern overwrites
        /// RoomCancellationInformation. When both the CancelDate and CancelNote groups matched,
        /// CancelNote wins because it is assigned second. Texts that do not match are joined into
        /// SpecialInformation with single spaces, so "A" and "B" give "A B".
        /// </summary>
        private void GetCommonHotels_SpecialPrefs(Hotel newHotel, XElement htlResInfo)
        {
          XElement spl = htlResInfo.Element(GDSCache.SNSOpenRes + "SpecialPrefs");
          if (spl != null)
          {
            foreach (var splitem in spl.Elements(GDSCache.SNSOpenRes + "Text"))
            {
              var selmatches = Regex.Match(splitem.Value, ZENMETRAConfigHelper.RegExFromSOA("Sabre_HotelSpecialPrefsCanxDetails"));

              if (selmatches.Success)
              {
                if (selmatches.Groups["CancelDate"].Success)
                {
                  newHotel.RoomCancellationInformation = selmatches.Groups["CancelDate"].Value;
                }

                if (selmatches.Groups["CancelNote"].Success)
                {
                  newHotel.RoomCancellationInformation = selmatches.Groups["CancelNote"].Value;
                }
              }
              else
              {
                newHotel.SpecialInformation += string.IsNullOrEmpty(newHotel.SpecialInformation) ? splitem.Value : " " + splitem.Value;
              }
            }
          }
        }

        /// <summary>
        /// Handles product details that have no Lodging element. The first CancellationPolicy under
        /// Hotel/HotelPolicy overwrites the cancellation text, and the details lookup follows.
        /// </summary>
        private void GetProductDetailsFromHotelElement(Hotel newHotel, XElement prodElement)
        {
          XElement prodDetailsEl = prodElement.Element(GDSCache.SNSOpenRes + "ProductDetails");
          if (prodDetailsEl != null)
          {
            var cancellationElements = prodDetailsEl.Elements(GDSCache.SNSOpenRes + "Hotel").Elements(GDSCache.SNSOpenRes + "HotelPolicy").Elements(GDSCache.SNSOpenRes + "CancellationPolicy");
            if (cancellationElements.Any())
            {
              newHotel.RoomCancellationInformation = cancellationElements.First().Value;
            }
          }

          // This path never sets the CSL property code, so the lookup here relies on whatever
          // PropertySabreCSLHotelCode and PropertyNumber the hotel already holds.
          GetHotelDetails(newHotel);
        }

        /// <summary>
        /// Handles lodging-style product details. Lodging, ResGlobalInfo and HotelInfo are
        /// navigated without null checks, so they must be present. The property codes, name, vendor
        /// and address found here replace those from the reservation, and the rate plan fills the
        /// fields that are still empty.
        /// </summary>
        private void GetProductDetailsFromLodgingElement(Hotel newHotel, XElement prodElement)
        {
          XElement prodDetailsEl = prodElement.Element(GDSCache.SNSOpenRes + "ProductDetails");
          if (prodDetailsEl != null)
          {
            XElement lodgingDetailsEl = prodDetailsEl.Element(GDSCache.SNSOpenRes + "Lodging");
            XElement resGlobalInfo = lodgingDetailsEl.Element(GDSCache.SNSOpenRes + "ResGlobalInfo");
            XElement hotelInfo = resGlobalInfo.Element(GDSCache.SNSOpenRes + "HotelInfo");

            // These codes and the context decide which identifier GetHotelDetails sends: a
            // non-empty HotelCode here takes precedence over PropertyNumber.
            newHotel.PropertySabreCSLHotelCode = hotelInfo.Attribute("HotelCode")?.Value;
            newHotel.PropertySabreCSLHotelCodeContext = hotelInfo.Attribute("CodeContext")?.Value;
            newHotel.PropertySabreCSLSupplierChainCode = hotelInfo.Attribute("SupplierChainCode")?.Value;
            // A PropertyNumber of "0" is replaced by the HotelCode, so that the lookup fallback
            // has a usable number.
            if (newHotel.PropertyNumber == "0" && hotelInfo.Attribute("HotelCode") != null)
            {
              newHotel.PropertyNumber = hotelInfo.Attribute("HotelCode")?.Value;
            }

            if (hotelInfo.Attribute("HotelName") != null)
            {
              newHotel.Name = hotelInfo.Attribute("HotelName").Value;
            }

            if (hotelInfo.Attribute("GlobalChainCode") != null)
            {
              newHotel.Vendor = new Vendor
              {
                Type = Vendor.VendorType.Hotel,
                Code = hotelInfo.Attribute("GlobalChainCode")?.Value
              };
            }

            var locationInfo = hotelInfo.Element(GDSCache.SNSOpenRes + "LocationInfo");
            if (locationInfo != null)
            {
              var addressEl = locationInfo.Element(GDSCache.SNSOpenRes + "Address");
              if (addressEl != null)
              {
                var address1 = addressEl.Element(GDSCache.SNSOpenRes + "AddressLine1")?.Value;
                var address2 = addressEl.Element(GDSCache.SNSOpenRes + "AddressLine2")?.Value;
                var address3 = addressEl.Element(GDSCache.SNSOpenRes + "AddressLine3")?.Value;

                var cityName = addressEl.Element(GDSCache.SNSOpenRes + "CityName")?.Value;
                var stateProv = addressEl.Element(GDSCache.SNSOpenRes + "StateProv")?.Attribute("StateCode")?.Value;
                var postalCode = addressEl.Element(GDSCache.SNSOpenRes + "PostalCode")?.Value;

                var countryName = addressEl.Element(GDSCache.SNSOpenRes + "CountryName")?.Attribute("Code")?.Value;

                // The address built from AdditionalInformation is discarded. address1 is added
                // even when null, the optional second and third lines only when non-empty, and
                // then one line joining city, state and country with spaces.
                newHotel.Address.AddressData.Clear();
                newHotel.Address.AddressData.Add(address1);

                if (!string.IsNullOrEmpty(address2))
                {
                  newHotel.Address.AddressData.Add(address2);
                }

                if (!string.IsNullOrEmpty(address3))
                {
                  newHotel.Address.AddressData.Add(address3);
                }

                // Missing parts leave extra spaces: a city "Paris" with no state and country "FR"
                // gives "Paris  FR".
                newHotel.Address.AddressData.Add(cityName + " " + stateProv + " " + countryName);
                newHotel.Address.PostCode = postalCode;
              }
            }

            // Only the first Room is used, and a Rooms element must exist for this call to
            // succeed.
            var room = lodgingDetailsEl.Element(GDSCache.SNSOpenRes + "Rooms").Elements(GDSCache.SNSOpenRes + "Room").FirstOrDefault();
            if (room != null)
            {
              // Cancellation Information
              var roomCancelPenalty = room.Element(GDSCache.SNSOpenRes + "RatePlan")?.Element(GDSCache.SNSOpenRes + "RateInfo")?.Element(GDSCache.SNSOpenRes + "CancelPenalties")?.Element(GDSCache.SNSOpenRes + "CancelPenalty");

              if (roomCancelPenalty != null)
              {
                // Any Refundable value other than "true", including a missing attribute, marks the
                // room as non-refundable. The deadline and penalty description are read only for
                // refundable rooms.
                if (roomCancelPenalty.Attribute("Refundable")?.Value != "true")
                {
                  newHotel.RoomCancellationInformation = "NON REFUNDABLE";
                }
                else
                {
                  var roomCancelPenaltyDeadline = roomCancelPenalty.Element(GDSCache.SNSOpenRes + "Deadline");
                  if (roomCancelPenaltyDeadline != null)
                  {
                    // An absolute deadline takes precedence over an offset. It is formatted as
                    // day, abbreviated month, two-digit year, then 24-hour time, using the current
                    // culture.
                    string absoluteDeadline = roomCancelPenaltyDeadline.Attribute("AbsoluteDeadline")?.Value;
                    if (absoluteDeadline != null)
                    {
                      DateTime dtDeadline = DateTimeConverter.ConvertHostFormat(absoluteDeadline, false);
                      newHotel.RoomCancellationInformation = "Cancel by " + dtDeadline.ToString("ddMMMyy HH:mm");
                    }
                    else
                    {
                      string cancelPolType = roomCancelPenaltyDeadline.Attribute("OffsetDropTime")?.Value;
                      string cancelPolUnits = roomCancelPenaltyDeadline.Attribute("OffsetTimeUnit")?.Value;
                      string cancelPolUnitMultiplier = roomCancelPenaltyDeadline.Attribute("OffsetUnitMultiplier")?.Value;

                      // An offset is rendered as "Cancel {multiplier} {unit}{phrase}". For
                      // example, a multiplier of "2", a unit of "Day" and BeforeArrival give
                      // "Cancel 2 Day Prior To Arrival". A drop-time value outside the listed
                      // cases leaves the phrase empty.
                      if (!string.IsNullOrEmpty(cancelPolType))
                      {
                        string phrase = "";
                        switch (cancelPolType)
                        {
                          case "BeforeArrival":
                            phrase = " Prior To Arrival";
                            break;
                          case "AfterBooking":
                            phrase = " After Booking";
                            break;
                          case "AfterConfirmation":
                            phrase = " After Confirmation";
                            break;
                          case "AfterArrival":
                            phrase = " After Arrival";
                            break;
                          case "AfterDeparture":
                            phrase = " After Departure";
                            break;
                        }

                        newHotel.RoomCancellationInformation = "Cancel " + cancelPolUnitMultiplier + " " + cancelPolUnits + phrase;
                      }
                    }
                  }

                  newHotel.RoomCancellationDescription = roomCancelPenalty.Element(GDSCache.SNSOpenRes + "PenaltyDescription")?.Element(GDSCache.SNSOpenRes + "Text")?.Value;
                }

                // The guest name is only read when a CancelPenalty element exists, because this
                // block sits inside that check.
                var cnxGuest = room.Element(GDSCache.SNSOpenRes + "Guests")?.Element(GDSCache.SNSOpenRes + "Guest");
                if (cnxGuest != null)
                {
                  newHotel.CustomerFirstName = cnxGuest.Attribute("FirstName")?.Value;
                  newHotel.CustomerLastName = cnxGuest.Attribute("LastName")?.Value;
                }
              }

              // Commission Information
              var commEl = resGlobalInfo.Element(GDSCache.SNSOpenRes + "Commission");
              // The amount and the percent are parsed independently with TryParse, so either one
              // can be set without the other, and an unparseable value leaves its field unset.
              if (commEl != null)
              {
                if (decimal.TryParse(commEl.Attribute("Amount")?.Value, out decimal commValue))
                {
                  newHotel.CommissionAmount = new Money { Amount = commValue, Currency = commEl.Attribute("CurrencyCode")?.Value };
                }

                if (decimal.TryParse(commEl.Attribute("Percent")?.Value, out decimal commPercentage))
                {
                  newHotel.CommissionPercentage = commPercentage;
                }
              }

              // Rate Information
              var ratePlanEl = room.Element(GDSCache.SNSOpenRes + "RatePlan");
              if (ratePlanEl != null)
              {
                // The rate plan name is always taken. The supplier plan code fills
                // Rate_RateAccessCode only when the reservation did not already supply one.
                newHotel.PropertySabreCSLRatePlanName = ratePlanEl.Attribute("RatePlanName")?.Value;
                if (string.IsNullOrEmpty(newHotel.Rate_RateAccessCode))
                {
                  newHotel.Rate_RateAccessCode = ratePlanEl.Attribute("SupplierRatePlanCode")?.Value;
                }

                // Rate Notes
                if (!newHotel.RateNotes.Any())
                {
                  // Rate notes are added only when none exist yet. They come from every Text under
                  // AdditionalDetail entries whose Code attribute is "32", and the null-coalescing
                  // step turns a missing chain into an empty loop.
                  foreach (var rateText in ratePlanEl.Element(GDSCache.SNSOpenRes + "RateInfo")?.Element(GDSCache.SNSOpenRes + "AdditionalDetails")?.Elements(GDSCache.SNSOpenRes + "AdditionalDetail").Where(ad => ad.Attribute("Code")?.Value == "32") ?? Enumerable.Empty<XElement>())
                  {
                    foreach (var text in rateText.Elements(GDSCache.SNSOpenRes + "Text"))
                    {
                      newHotel.RateNotes.Add(text.Value);
                    }
                  }
                }

                // Meals Included
                var mealsIncluded = ratePlanEl.Element(GDSCache.SNSOpenRes + "MealsIncluded");
                if (mealsIncluded != null)
                {
                  // Meal flags are only ever switched on, so any MealIncluded entry marking a meal
                  // is enough. When several entries carry MealPlanCode, the last one wins.
                  foreach (var meal in mealsIncluded.Elements(GDSCache.SNSOpenRes + "MealIncluded"))
                  {
                    if (meal.Attribute("Breakfast")?.Value == "true")
                    {
                      newHotel.RateMealIncludedBreakfast = true;
                    }

                    if (meal.Attribute("Lunch")?.Value == "true")
                    {
                      newHotel.RateMealIncludedLunch = true;
                    }

                    if (meal.Attribute("Dinner")?.Value == "true")
                    {
                      newHotel.RateMealIncludedDinner = true;
                    }

                    if (meal.Attribute("MealPlanCode") != null)
                    {
                      newHotel.OTA_MealPlanCode = meal.Attribute("MealPlanCode").Value;
                    }
                  }
                }

                // Inclusions
                var inclusions = ratePlanEl.Element(GDSCache.SNSOpenRes + "RatePlanInclusions");
                if (inclusions != null)
                {
                  // Each inclusion contributes its Name attribute, which may be null.
                  foreach (var inc in inclusions.Elements(GDSCache.SNSOpenRes + "RatePlanInclusionDescription"))
                  {
                    newHotel.RateInclusions.Add(inc.Attribute("Name")?.Value);
                  }
                }
              }
            }

            // The lookup runs after the CSL code and rate codes have been set above, so the
            // request can use them.
            GetHotelDetails(newHotel);

            // The room description from the lodging data is a fallback, used only when the details
            // lookup added no description.
            if (!newHotel.RoomDescription.Any() && room != null)
            {
              var roomDescElement = room.Element(GDSCache.SNSOpenRes + "RoomDescription");

              if (roomDescElement != null)
              {
                newHotel.RoomType = roomDescElement.Attribute("Name")?.Value;
                newHotel.RoomDescription.Add(roomDescElement.Element(GDSCache.SNSOpenRes + "Text")?.Value);
              }
            }
          }
        }

        /// <summary>
        /// Counts the sends made for the current hotel across the recursive calls of
        /// SendGetHotelDetailsRequest. GetHotelDetails resets it before each hotel.
        /// </summary>
        int RetryCounter { get; set; }

        /// <summary>
        /// Sends a details request identified either by the CSL hotel code and its context or,
        /// failing that, by PropertyNumber with a fixed context string. Nothing is sent when
        /// neither is set. It then reads the shared last response: check-in and check-out policies
        /// adjust the stay times, and typed descriptions fill the cancellation, deposit,
        /// description and policy fields.
        /// </summary>
        private void GetHotelDetails(Hotel hotel)
        {
            RetryCounter = 0;
            if (!string.IsNullOrEmpty(hotel.PropertySabreCSLHotelCode))
            {
                SendGetHotelDetailsRequest(hotel.PropertySabreCSLHotelCode, hotel.PropertySabreCSLHotelCodeContext, hotel.StartDateTime, hotel.EndDateTime, hotel.NumberOfOccupants, hotel.Rate_ClientIdentificationCode, hotel.Rate_RateAccessCode, hotel);

            }
            else if (!string.IsNullOrEmpty(hotel.PropertyNumber))
            {
                SendGetHotelDetailsRequest(hotel.PropertyNumber, "SABRE", hotel.StartDateTime, hotel.EndDateTime, hotel.NumberOfOccupants, hotel.Rate_ClientIdentificationCode, hotel.Rate_RateAccessCode, hotel);
            }
            else
            {
                return;
            }

            // Only the final response of the request and its retries is examined, and only when
            // its error flag is clear. SendGetHotelDetailsRequest clears that flag after a room
            // match or a supplier timeout.
            if (GDSCache.LastStructuredResponse.ErrorReturned == false)
            {
                var hotelDetVersion5 = GDSCache.LastStructuredResponse.RawResponse.Element(GDSCache.SNSHtlGetDetailsVersion5 + "GetHotelDetailsRS")?.Element(GDSCache.SNSHtlGetDetailsVersion5 + "HotelDetailsInfo");
                if (hotelDetVersion5 != null)
                {
                    var hotelDescInfo = hotelDetVersion5.Element(GDSCache.SNSHtlGetDetailsVersion5 + "HotelDescriptiveInfo");
                    var hotelRateInfo = hotelDetVersion5.Element(GDSCache.SNSHtlGetDetailsVersion5 + "HotelRateInfo");

                    if (hotelDescInfo != null)
                    {
                        // Policies
                        var policies = hotelDescInfo.Element(GDSCache.SNSHtlGetDetailsVersion5 + "PropertyInfo")?.Element(GDSCache.SNSHtlGetDetailsVersion5 + "Policies")?.Descendants(GDSCache.SNSHtlGetDetailsVersion5 + "Policy");
                        if (policies != null)
                        {
                            foreach (var item in policies)
                            {
                                var policyText = item.Element(GDSCache.SNSHtlGetDetailsVersion5 + "Text");
                                if (policyText != null)
                                {
                                    // The time from the policy text is combined with the existing
                                    // date written as yyyyMMdd, so only the time of day changes,
                                    // not the date.
                                    if (policyText.Attribute("Type")?.Value?.ToUpper() == "CHECKIN")
                                    {
                                        hotel.StartDateTime = DateTimeConverter.ConvertLongHostFormat(hotel.StartDateTime.ToString("yyyyMMdd"), policyText?.Value);
                                    }
                                    else if (policyText.Attribute("Type")?.Value?.ToUpper() == "CHECKOUT")
                                    {
                                        hotel.EndDateTime = DateTimeConverter.ConvertLongHostFormat(hotel.EndDateTime.ToString("yyyyMMdd"), policyText?.Value);
                                    }
                                }
                            }
                        }

                        // Description values have leading hyphens and trailing CR, LF and periods
                        // removed, so "--Text.\r\n" becomes "Text".
                        char[] charsToTrim = new char[] { '\r', '\n', '.' };

                        var descriptions = hotelDescInfo.Element(GDSCache.SNSHtlGetDetailsVersion5 + "Descriptions")?.Descendants(GDSCache.SNSHtlGetDetailsVersion5 + "Description");
                        if (descriptions != null)
                        {
                            foreach (var item in descriptions)
                            {
                                var descriptionText = item.Element(GDSCache.SNSHtlGetDetailsVersion5 + "Text");
                                if (descriptionText != null)
                                {
                                    var text = descriptionText.Attribute("Type")?.Value;
                                    if (text != null)
                                    {
                                        // Type matching ignores case through ToUpper. Cancellation
                                        // policies accumulate in a list, while the deposit,
                                        // short-description and policy fields keep the last value
                                        // found.
                                        if (text.ToUpper() == "CANCELLATIONPOLICY")
                                        {
                                            hotel.ServiceCancellationInformation.Add(descriptionText.Value?.TrimStart('-')?.TrimEnd(charsToTrim));
                                        }
                                        else if (text.ToUpper() == "DEPOSITPOLICY")
                                        {
                                            hotel.DepositDetails = descriptionText.Value?.TrimStart('-')?.TrimEnd(charsToTrim);
                                        }
                                        else if (text.ToUpper() == "SHORTDESCRIPTION")
                                        {
                                            hotel.PropertyDescription = descriptionText.Value?.TrimStart('-')?.TrimEnd(charsToTrim);
                                        }
                                        else if (text.ToUpper() == "POLICIES")
                                        {
                                            hotel.PropertyPolicies = descriptionText.Value?.TrimStart('-')?.TrimEnd(charsToTrim);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Normalizes the client and access codes, sends one details request, and, when a room rate
        /// code exists, checks the response for a matching room. A failed check leads to resends on
        /// specific error messages: shifted dates for date errors, the same request for timeouts,
        /// and different codes for an unknown client ID. Each call increments RetryCounter first,
        /// including recursive ones.
        /// </summary>
        private void SendGetHotelDetailsRequest(string propertyNumber, string propertyContext, DateTime startDate, DateTime endDate, int numOccupants, string clientIDCode, string rateAccessCode, Hotel hotel)
        {
          // we need to cap the number of retries so it doesn't get into an infinite loop
          RetryCounter++;

          // Identical codes collapse to the client code alone, so "ABC" and "ABC" leave a client
          // code of "ABC" and an empty access code.
          if ((!string.IsNullOrEmpty(clientIDCode)) && (!string.IsNullOrEmpty(rateAccessCode)) && (clientIDCode == rateAccessCode))
          {
            // if client code and access code are the same, only pass the client ID through.
            rateAccessCode = string.Empty;
          }

          // A lone access code is moved into the client slot, so an empty client code with an
          // access code of "XYZ" becomes client "XYZ" and an empty access code.
          if (string.IsNullOrEmpty(clientIDCode) && (!string.IsNullOrEmpty(rateAccessCode)))
          {
            // if only the access code is returned, then we should only attempt to use that actually as the ClientId code.
            clientIDCode = rateAccessCode;
            rateAccessCode = string.Empty;
          }

          // The rate plan candidate fragment is added only when a client code remains.
          // rateAccessCode is not part of the request itself; it only steers the unknown-client-ID
          // retry below.
          string ratePlanCandidate = !string.IsNullOrEmpty(clientIDCode) ? string.Format(XMLQueriesStandard.HotelGetDetails_RatePlanCandidates, clientIDCode) : string.Empty;
          // The timestamp uses local time, and the stay dates are sent as yyyy-MM-dd. The response
          // lands in GDSCache.LastStructuredResponse, which every later check reads.
          GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.HotelGetDetailsV5CSL, GDSConnector.SecurityToken, GDSConnector.IPCC, DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), propertyNumber, propertyContext, startDate.ToString("yyyy-MM-dd"), endDate.ToString("yyyy-MM-dd"), numOccupants, ratePlanCandidate));

          // Without a room rate code there is nothing to match, so the response is left as
          // returned, including its error flag.
          if (string.IsNullOrEmpty(hotel.RoomRateCode))
          {
            return;
          }

          // CheckHotelResponseForRoom may already copy extra charges onto the hotel even when it
          // returns false.
          if (CheckHotelResponseForRoom(hotel) == false)
          {
            if (GDSCache.LastStructuredResponse.ErrorReturned)
            {
              if (GDSCache.LastStructuredResponse.ErrorMessages.Any(msg => msg.Contains("Message: ¥CK DATE") || msg.Contains("Message: Invalid start/end date")))
              {
                // The shift moves the start date to tomorrow. For a start 5 days ago it adds 6
                // days, and for a start 3 days ahead it adds -2. A start exactly tomorrow gives 0,
                // and then nothing is resent.
                int numberOfDaysToAdd = (DateTime.Now.Date - startDate.Date).Days + 1; // past hotels are checked too when the booking came through too late
                DateTime newStartDate = startDate.AddDays(numberOfDaysToAdd);
                DateTime newEndDate = endDate.AddDays(numberOfDaysToAdd);
                if (numberOfDaysToAdd != 0)
                {
                  this.SendGetHotelDetailsRequest(propertyNumber, propertyContext, newStartDate, newEndDate, numOccupants, clientIDCode, rateAccessCode, hotel);
                }
              }
              else if (GDSCache.LastStructuredResponse.ErrorMessages.Any(msg => msg.Contains("Time out - Please retry") || msg.Contains("No service at requested time")))
              {
                // Since GetHotelDetails sets the counter to 0 and each call first increments it,
                // calls numbered 1 to 3 may resend. A run of timeouts therefore sends at most four
                // requests, and the other retry branches count toward the same total.
                if (RetryCounter <= 3)
                {
                  this.SendGetHotelDetailsRequest(propertyNumber, propertyContext, startDate, endDate, numOccupants, clientIDCode, rateAccessCode, hotel);
                }
              }
              else if (GDSCache.LastStructuredResponse.ErrorMessages.Any(msg => msg.Contains("Message: 100-Supplier timeout")))
              {
                // A supplier timeout is treated as a non-error, so GetHotelDetails still parses
                // whatever descriptive data came back.
                GDSCache.LastStructuredResponse.ErrorReturned = false;
              }
              else if ((!string.IsNullOrEmpty(rateAccessCode)) && (GDSCache.LastStructuredResponse.ErrorMessages.Any(msg => msg.Contains(@"CLIENT ID NOT FOUND"))))
              {
                // IF WE HAVE A CLIENT CODE, THEN TRY TO JUST USE THE CLIENT ID
                var tmpCode = rateAccessCode;
                // The access code is retried in the client slot with an empty access code, so a
                // repeat of this error falls through to the branch that tries with no codes at
                // all.
                this.SendGetHotelDetailsRequest(propertyNumber, propertyContext, startDate, endDate, numOccupants, tmpCode, string.Empty, hotel);
              }
              else if (GDSCache.LastStructuredResponse.ErrorMessages.Any(msg => msg.Contains(@"CLIENT ID NOT FOUND")))
              {
                // TRY WITHOUT ANYTHING
                this.SendGetHotelDetailsRequest(propertyNumber, propertyContext, startDate, endDate, numOccupants, string.Empty, string.Empty, hotel);
              }

            }
          }
          else
          {
            // A matched room clears the error flag so that GetHotelDetails goes on to parse the
            // response.
            GDSCache.LastStructuredResponse.ErrorReturned = false; // We got one :-)
          }
        }

        /// <summary>
        /// Looks in the last response for the first Room with a RatePlan whose ProductCode equals
        /// RoomRateCode. It copies that plan's extra charges onto the hotel and returns true only
        /// when the room also has a RoomDescription, which is then stored. In every other case it
        /// returns false.
        /// </summary>
        private bool CheckHotelResponseForRoom(Hotel hotel)
        {
            var hotelDetVersion5 = GDSCache.LastStructuredResponse.RawResponse.Element(GDSCache.SNSHtlGetDetailsVersion5 + "GetHotelDetailsRS")?.Element(GDSCache.SNSHtlGetDetailsVersion5 + "HotelDetailsInfo");
            if (hotelDetVersion5 != null)
            {
                var hotelRateInfo = hotelDetVersion5.Element(GDSCache.SNSHtlGetDetailsVersion5 + "HotelRateInfo");
                if (hotelRateInfo != null)
                {
                    var rms = hotelRateInfo.Descendants(GDSCache.SNSHtlGetDetailsVersion5 + "Rooms").Descendants(GDSCache.SNSHtlGetDetailsVersion5 + "Room");
                    if (rms.Any())
                    {
                        var rmInfo = rms.Where(rm => rm.Descendants(GDSCache.SNSHtlGetDetailsVersion5 + "RatePlans").Descendants(GDSCache.SNSHtlGetDetailsVersion5 + "RatePlan").Any() && rm.Descendants(GDSCache.SNSHtlGetDetailsVersion5 + "RatePlans").Descendants(GDSCache.SNSHtlGetDetailsVersion5 + "RatePlan").Any(rp => rp.Attribute("ProductCode")?.Value == hotel.RoomRateCode)).FirstOrDefault();
                        if (rmInfo != null)
                        {
                            // The plan is looked up again inside the chosen room, because the
                            // Where above only proves that one exists. This step needs a direct
                            // RatePlans child, while the filter above searched descendants.
                            var rateInfo = rmInfo.Element(GDSCache.SNSHtlGetDetailsVersion5 + "RatePlans").Descendants(GDSCache.SNSHtlGetDetailsVersion5 + "RatePlan").Where(rp => rp.Attribute("ProductCode")?.Value == hotel.RoomRateCode).FirstOrDefault()?.Element(GDSCache.SNSHtlGetDetailsVersion5 + "RateInfo");
                            if (rateInfo != null)
                            {
                                // Each RoomExtra becomes a Money value built from its attributes.
                                // Codes without a case in the switch below are ignored, and a
                                // repeated code overwrites the earlier value.
                                foreach (var item in rateInfo.Elements(GDSCache.SNSHtlGetDetailsVersion5 + "RoomExtras").Elements(GDSCache.SNSHtlGetDetailsVersion5 + "RoomExtra"))
                                {
                                    string feeType = item.Attribute("Code")?.Value;
                                    Money extraChargeMoney = new Money
                                    {
                                        AmountAsString = item.Attribute("Amount")?.Value,
                                        Currency = item.Attribute("CurrencyCode")?.Value,
                                        AssociatedText = item.Attribute("Description")?.Value,
                                    };

                                    // Extra Charges
                                    switch (feeType)
                                    {
                                        // Extra-charge codes map to fields as written: "196" to
                                        // the extra adult charge, "91" to the roll-away bed
                                        // charge, and "26" to the crib or cot charge.
                                        case "196":
                                            hotel.ExtraAdultExistingBeddingCharge = extraChargeMoney;
                                            break;
                                        case "91":
                                            hotel.RollAwayBedAdultCharge = extraChargeMoney;
                                            break;
                                        case "26":
                                            hotel.CribOrCotCharge = extraChargeMoney;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }

                            // Room Information
                            var roomDescElement = rmInfo.Element(GDSCache.SNSHtlGetDetailsVersion5 + "RoomDescription");
                            // The RoomDescription is the condition for success. A matching plan
                            // without one still returns false, and that leads the caller into its
                            // error checks.
                            if (roomDescElement != null)
                            {
                                hotel.RoomType = roomDescElement.Attribute("Name")?.Value;
                                hotel.RoomDescription.Add(roomDescElement.Element(GDSCache.SNSHtlGetDetailsVersion5 + "Text")?.Value);

                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        #endregion

    }
}
