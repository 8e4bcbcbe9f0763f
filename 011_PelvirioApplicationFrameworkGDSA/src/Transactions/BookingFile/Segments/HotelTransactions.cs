/*
 * Turns the hotel segments in the cached booking file XML (GDSCache.GDSPNR) into hotel models,
 * sending extra GDS requests when full detail is needed. GetHotelsBasic and GetHotels select
 * itineraryInfo elements whose segmentName is "HHL" and build the shared fields through
 * GetBasicHotelInfo. GetHotels then adds rate, option and customer data and calls
 * AddContactDetails and AddHotelServiceInformation. Each of those sends a structured or cryptic
 * entry and parses GDSCache's last response straight away, so a send must come before the matching
 * parse. GetPassiveHotels reads "HU" segments by running a configured pattern over their free
 * text. The lazily loaded passenger list is shared state, and each of the three getters resets it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using SharedHelpers = Pelvirio.ApplicationFramework.Shared.Helpers;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.Segments
{
 /// <summary>
 /// Reads hotel segments for the booking file currently held in GDSCache. The class keeps no state
 /// of its own apart from the cached passenger list.
 /// </summary>
 public class HotelTransactions : GDS.Transactions.BookingFile.Segments.IHotelTransactions
 {
  #region methods

  /// <summary>
  /// Backing field for Passengers. Null means the list must be loaded again on next use.
  /// </summary>
  private List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Passenger> _passengers;
  /// <summary>
  /// The getter loads the list once through PassengerTransactions.GetPassengersBasic and reuses it
  /// until something sets it to null. GetHotels reads it only to fill in missing customer names.
  /// </summary>
  private List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Passenger> Passengers
  {
   //when they arent yet set, load them
   get
   {
    if (_passengers == null)
    {
     PassengerTransactions tx = new PassengerTransactions();
     _passengers = tx.GetPassengersBasic();
     tx = null;
    }
    return _passengers;
   }
   //when they are being set by another function, they probably arent fully loaded yet
   //so this forces us to start fresh with any requests
   set
   {
    _passengers = value;
   }
  }
  /// <summary>
  /// Returns one HotelBasic per "HHL" itinerary entry, in document order, built only from the
  /// cached booking file with no GDS request. The list is empty when there are none.
  /// </summary>
  public List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.HotelBasic> GetHotelsBasic()
  {
   Passengers = null; //splitting a file with a hotel previously ('GetHotels', which these results are shown in) might cause a problem when first returning these results, setting them to null will allow the system to load from gds properly, when we ask for them later.
   List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.HotelBasic> results = new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.HotelBasic>();
   // Every itineraryInfo must have elementManagementItinerary/segmentName, because the filter
   // reads it without a null check.
   foreach (XElement itineraryInfo in GDSCache.GDSPNR.Descendants("originDestinationDetails").Descendants("itineraryInfo").Where(ii => ii.Element("elementManagementItinerary").Element("segmentName").Value == "HHL"))
   {
    results.Add(GetBasicHotelInfo<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.HotelBasic>(itineraryInfo));
   }
   return results;
  }

  /// <summary>
  /// Returns full hotel models for the "HHL" entries. Each hotel costs further GDS round trips: a
  /// location request in AddContactDetails, plus either a complete-reservation request or an RTSVCH
  /// entry in AddHotelServiceInformation. The number of requests therefore grows with the number of
  /// hotels.
  /// </summary>
  public List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Hotel> GetHotels()
  {
   Passengers = null; //we are getting the full details here, we need to get all their info form this file.
   List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Hotel> results = new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Hotel>();
   foreach (XElement itineraryInfo in GDSCache.GDSPNR.Descendants("originDestinationDetails").Descendants("itineraryInfo").Where(ii => ii.Element("elementManagementItinerary").Element("segmentName").Value == "HHL"))
   {
    var newHotel = GetBasicHotelInfo<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Hotel>(itineraryInfo);
    XElement hotelReservationInfo = itineraryInfo.Element("hotelReservationInfo");
    // The roomRateDetails, tariffDetails and tariffInfo elements must all be present, or the
    // chained Element calls throw.
    XElement tariffInfo = hotelReservationInfo.Element("roomRateDetails").Element("tariffDetails").Element("tariffInfo");
    XElement roomInformation = hotelReservationInfo.Element("roomRateDetails").Element("roomInformation").Element("roomRateIdentifier");
    // A missing amount element leaves AmountAsString null, but currency is read without a check.
    newHotel.Rate = new Models.General.Money() { AmountAsString = tariffInfo.Element("amount")?.Value, Currency = tariffInfo.Element("currency").Value };
    newHotel.RateDuration = tariffInfo.Element("ratePlanIndicator").Value;
    // Joins roomType and ratePlanCode, with a missing part counted as empty. For example, "AB" and
    // "CD" give "ABCD", and a missing ratePlanCode gives "AB".
    newHotel.RoomRateCode = string.Format("{0}{1}", roomInformation.Element("roomType") == null ? string.Empty : roomInformation.Element("roomType").Value, roomInformation.Element("ratePlanCode") == null ? string.Empty : roomInformation.Element("ratePlanCode").Value);
    newHotel.RoomBedType = roomInformation.Element("roomType")?.Value;
    // The type of each generalOption decides which field receives its free text, and unlisted
    // types are ignored. COM, CXL, G and TTL keep the last value seen, while DES and EXT add to
    // their lists.
    foreach (XElement generalOption in itineraryInfo.Elements("generalOption"))
    {
     XElement optionDetail = generalOption.Element("optionDetail");
     string type = optionDetail.Element("type").Value;
     switch (type)
     {
      case "COM":
       newHotel.CommissionInformation = optionDetail.Element("freetext").Value;
       break;
      case "CXL":
       newHotel.RoomCancellationInformation = optionDetail.Element("freetext").Value;
       break;
      case "DES":
       foreach (XElement freeText in optionDetail.Elements("freetext")) //the hotel description comes in multiple freetext elements...
       {
        // Removes the "- MORE IN HP" marker and trims the text, dropping any line left empty.
        string newDescription = freeText.Value.Replace("- MORE IN HP", "").Trim();
        if (!string.IsNullOrEmpty(newDescription))
        {
         newHotel.RoomDescription.Add(newDescription);
        }
       }
       break;
      case "EXT":
       newHotel.RateMealPlans.Add(optionDetail.Element("freetext").Value);
       break;
      case "G": //guarantee
       newHotel.Guarantee = optionDetail.Element("freetext").Value;
       break;
      case "MEA":
       // The breakfast flag is set only on this exact text. Any other MEA text leaves the flag as
       // it was.
       if (optionDetail.Element("freetext").Value == "INCLUDES BREAKFAST")
       {
        newHotel.RateMealIncludedBreakfast = true;
       }
       break;
      case "TTL":
       // The TTL text is matched against the configured pattern named
       // "Amadeus_MonetaryValueInString", using its Currency and Value groups. With no match the
       // total stays unset and its flag stays false, so the cryptic RTSVCH path can fill it later.
       var totalMatch = Regex.Match(optionDetail.Element("freetext").Value, SharedHelpers.ZENMETRAConfigHelper.RegExFromSOA("Amadeus_MonetaryValueInString"));
       if (totalMatch.Success)
       {
        newHotel.ApproximateTotal = new Pelvirio.ApplicationFramework.Models.General.Money() { Currency = totalMatch.Groups["Currency"].Value, AmountAsString = totalMatch.Groups["Value"].Value };
        newHotel.ApproximateTotalProvidedByGDS = true;
       }
       break;
     }
    }

    // Only the first originIdentification supplies BookingSource.
    IEnumerable<XElement> customerReferences = hotelReservationInfo.Elements("bookingSource").Elements("originIdentification");
    if (customerReferences.Any())
     newHotel.BookingSource = customerReferences.First().Element("originatorId").Value;

    // A referenceQualifier of "1" fills CustomerID and "CD" fills CorporateID. Entries without a
    // qualifier, or with another one, are skipped. A later entry overwrites an earlier one with
    // the same qualifier.
    foreach (XElement cc in hotelReservationInfo.Elements("customerInfo").Elements("customerReferences"))
    {
     if (cc.Element("referenceQualifier") != null)
     {
      switch (cc.Element("referenceQualifier").Value)
      {
       case "1":
	newHotel.CustomerID = cc.Element("referenceNumber").Value;
	break;
       case "CD":
	newHotel.CorporateID = cc.Element("referenceNumber").Value;
	break;
      }
     }
    }

    // Applies when the hotel is tied to particular passengers and any of the three name fields is
    // still null. The names are taken from the first passenger with the same starred association
    // string, and reading Passengers here loads the list if it was reset.
    if (newHotel.OrigPassengerAssociation.StarredString != "ALL" && (newHotel.CustomerFirstName == null || newHotel.CustomerLastName == null || newHotel.CustomerName == null))
    {
     // With no matching passenger, all three name fields stay as they were.
     Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Passenger pax = Passengers.Where(p => p.OrigPassengerAssociation.StarredString == newHotel.OrigPassengerAssociation.StarredString).FirstOrDefault();
     if (pax != null)
     {
      newHotel.CustomerFirstName = pax.Name.FirstName;
      newHotel.CustomerLastName = pax.Name.Surname;
      newHotel.CustomerName = pax.Name.FullNameGDSFormatAsPerGDS;
     }
    }

    newHotel.WrittenConfirmation = ""; //all we see on this structured view is what the hotel default message is, in WS mode the written confirmation is ready only so just set it to blank for WS
    // Contact details are read before service information because each call overwrites GDSCache's
    // last response with its own request.
    AddContactDetails(newHotel);
    AddHotelServiceInformation(newHotel);
    results.Add(newHotel);
   }
   return results;
  }

  /// <summary>
  ///    For Hotel Reservation on the GDS side, this will populate the Phone, Fax, Address, and Name for a Hotel Segment Object.
  /// </summary>
  /// <param name="hotel">Segment object to attach data to</param>
  private void AddContactDetails(Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Hotel hotel)
  {

   // Chooses the XML or JSON query template by web services mode and fills it with the vendor
   // code, start city code and property number. The reply lands in
   // GDSCache.LastStructuredResponse, which the rest of this method reads.
   GDSConnector.SendStructuredEntry(GDSConnector.WebServicesModeOn ? string.Format(GDS.AmadeusJALRATO.Resources.XMLQueriesStandard.HotelLocation, hotel.Vendor.Code, hotel.StartPointIATA.Code, hotel.PropertyNumber) : string.Format(GDS.AmadeusJALRATO.Resources.JSONQueriesStandard.HotelLocation, hotel.Vendor.Code, hotel.StartPointIATA.Code, hotel.PropertyNumber));
   // When the reply carries a messageErrorList, address, phone, fax and times are left unchanged.
   if (GDSCache.LastStructuredResponse.RawResponse.Descendants("messageErrorList").Any())
   {
    return; //if we get an error, we wont have the data we need to finish this ftn
   }

   // The description of each feature in categories 1A to 1F is appended to AddressData in document
   // order, one entry per feature.
   var addressCategories = new List<string> { "1A", "1B", "1C", "1D", "1E", "1F" };
   foreach (XElement feat in (GDSCache.LastStructuredResponse.RawResponse.Descendants("hotelFeaturesTerms").Descendants("featuresTerms").Where(feat => addressCategories.Contains(feat.Element("category").Value))))
   {
    hotel.Address.AddressData.Add(feat.Element("description").Value);
   }

   // Only the first 1G feature is used.
   var potentialPhoneNumber = GDSCache.LastStructuredResponse.RawResponse.Descendants("hotelFeaturesTerms").Descendants("featuresTerms").Where(feat => feat.Element("category").Value == "1G"); //TEL
   if (potentialPhoneNumber.Any())
   {
    hotel.PhoneNumber = potentialPhoneNumber.First().Element("description").Value;
   }
   var potentialFaxNumber = GDSCache.LastStructuredResponse.RawResponse.Descendants("hotelFeaturesTerms").Descendants("featuresTerms").Where(feat => feat.Element("category").Value == "1I"); //FAX
   if (potentialFaxNumber.Any())
   {
    hotel.FaxNumber = potentialFaxNumber.First().Element("description").Value;
   }

   // Each category 3 description is scanned with the configured check-in/check-out pattern, using
   // its Type and Time groups.
   var generalInfoCategory = GDSCache.LastStructuredResponse.RawResponse.Descendants("hotelFeaturesTerms").Descendants("featuresTerms").Where(feat => feat.Element("category").Value == "3"); //this has the hotel times we need, along with some other general information.
   if (generalInfoCategory.Any())
   {
    foreach (var generalInfoString in generalInfoCategory.Elements("description"))
    {
     MatchCollection times = Regex.Matches(generalInfoString.Value, SharedHelpers.ZENMETRAConfigHelper.RegExFromSOA("Amadeus_HotelHFSCheckInCheckOut"), RegexOptions.Singleline);
     if (times.Count > 0)
     {
      foreach (Match time in times)
      {
       // The Time text is parsed by GetDateTimeFromString and reformatted as HHmm. It is then
       // joined to the hotel's existing date, so only the time of day changes. For example, a Time
       // that parses to 14:00 gives "1400" on the start date for Type "IN". When several matches
       // exist, the last one of each type wins.
       if (!string.IsNullOrEmpty(time.Groups["Time"].Value.Trim()))
       {
	if (time.Groups["Type"].Value == "IN")
	{
	 hotel.StartDateTime = SharedHelpers.DateTimeConverter.ConvertLongHostFormat(hotel.StartDateTime.ToString("yyyyMMdd"), SharedHelpers.DateTimeConverter.GetDateTimeFromString(time.Groups["Time"].Value).ToString("HHmm"));
	}
	if (time.Groups["Type"].Value == "OUT")
	{
	 hotel.EndDateTime = SharedHelpers.DateTimeConverter.ConvertLongHostFormat(hotel.EndDateTime.ToString("yyyyMMdd"), SharedHelpers.DateTimeConverter.GetDateTimeFromString(time.Groups["Time"].Value).ToString("HHmm"));
	}
       }
      }
     }
    }
   }
  }

  /// <summary>
  ///    For Hotel Reservation on the Amadeus side, this will populate the Cancellation, Rate, Confirmation, and Description for a Hotel Segment Object.
  ///    Command only works in 1A, WS-VARS or Cryptic Amadeus.
  /// </summary>
  /// <param name="hotel">Segment object to attach data to</param>
  private void AddHotelServiceInformation(Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Hotel hotel)
  {
   // Hotels that did not come from the GDS, and all hotels in web services mode, take the
   // structured complete-reservation path. Otherwise the cryptic RTSVCH entry is sent for the
   // segment line, for example "RTSVCH3" for OrigNumber 3.
   if (hotel.Source != "GDS" || GDSConnector.WebServicesModeOn)
   {
    GetHotelCompleteResDetailsWS(hotel);
   }
   else
   {
    GDSConnector.SendCrypticEntry(string.Format("RTSVCH{0}", hotel.OrigNumber), ignoreMore: true, makeVisible: true);
    // Becomes true only when a RAT line without an effective date set the approximate total in
    // this call. Only then is the TTX section read.
    bool totalIsIncluded = false;
    // Finding the RAT section marks the rate as changing during the stay, even when none of its
    // lines match the breakdown pattern.
    Match RATSection = Regex.Match(GDSCache.LastCrypticResponse.RawResponse, SharedHelpers.ZENMETRAConfigHelper.RegExFromSOA("Amadeus_HotelRTSVCH_RATSection"), RegexOptions.Singleline);
    if (RATSection.Success)
    {
     hotel.RateChangesDuringStay = true;
     foreach (string RATLine in RATSection.Value.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
     {
      Match rateBreakDown = Regex.Match(RATLine, SharedHelpers.ZENMETRAConfigHelper.RegExFromSOA("Amadeus_HotelRTSVCHRateBreakdown"));
      if (rateBreakDown.Success)
      {
       // A line with an effective date becomes a breakdown entry. Its expiry is the effective date
       // plus NumNights days, so 3 nights expire three days after the effective date.
       if (rateBreakDown.Groups["EffectiveDate"].Success)
       {
	Pelvirio.ApplicationFramework.Models.General.HotelRateBreakdown insert = new Pelvirio.ApplicationFramework.Models.General.HotelRateBreakdown()
	{
	 RateAmount = new Pelvirio.ApplicationFramework.Models.General.Money() { AmountAsString = rateBreakDown.Groups["Amount"].Value, Currency = rateBreakDown.Groups["Currency"].Value },
	 EffectiveDate = SharedHelpers.DateTimeConverter.ConvertHostFormat(rateBreakDown.Groups["EffectiveDate"].Value, true)
	};
	insert.ExpireDate = insert.EffectiveDate.AddDays(double.Parse(rateBreakDown.Groups["NumNights"].Value));
	hotel.RateBreakdown.Add(insert);
	hotel.RateBreakdownProvidedByGDS = true;
       }
       else
       {
	// A line without an effective date is taken as the approximate total only when no total came
	// from the GDS already, such as from the TTL option in GetHotels.
	if (hotel.ApproximateTotalProvidedByGDS == false)
	{
	 hotel.ApproximateTotal = new Pelvirio.ApplicationFramework.Models.General.Money() { AmountAsString = rateBreakDown.Groups["Amount"].Value, Currency = rateBreakDown.Groups["Currency"].Value };
	 hotel.ApproximateTotalProvidedByGDS = true;
	 totalIsIncluded = true;
	}
       }
      }
      else if (Regex.IsMatch(RATLine, @"^\x20{3,}\d*"))
      {
       hotel.RateNotes.Add(RATLine.Trim());
      }
     }
    }
    // When set, the estimated total in the TTX section replaces the amount just taken from the RAT
    // line. If several TTX lines match, the last one wins.
    if (totalIsIncluded)
    {
     Match TTXSection = Regex.Match(GDSCache.LastCrypticResponse.RawResponse, SharedHelpers.ZENMETRAConfigHelper.RegExFromSOA("Amadeus_HotelRTSVCH_TTXSection"), RegexOptions.Singleline);
     if (TTXSection.Success)
     {
      foreach (string TTXLine in TTXSection.Value.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
      {
       Match totalMatch = Regex.Match(TTXLine, SharedHelpers.ZENMETRAConfigHelper.RegExFromSOA("Amadeus_HotelRTSCVHTotalEstimated"));
       if (totalMatch.Success)
       {
	Pelvirio.ApplicationFramework.Models.General.Money newMoney = new Pelvirio.ApplicationFramework.Models.General.Money() { AmountAsString = totalMatch.Groups["Amount"].Value, Currency = totalMatch.Groups["Currency"].Value };
	hotel.ApproximateTotal = newMoney;
	hotel.ApproximateTotalProvidedByGDS = true;
       }
      }
     }
    }
    // Cancellation lines are parsed from the same RTSVCH response and appended to any already
    // present. A room description is added only when the DES option gave none.
    AddCancellationSection(hotel);
    if (hotel.RoomDescription.Any() == false) //only get that info if WS didnt get it first, because it is more accurate in grabbing that info
    {
     AddRoomDescriptionSection(hotel);
    }
   }
  }

  /// <summary>
  /// Reads cancellation policies, room description and rates from the structured
  /// complete-reservation reply for this segment. The reply becomes
  /// GDSCache.LastStructuredResponse.
  /// </summary>
  private void GetHotelCompleteResDetailsWS(Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Hotel hotel)
  {
   var tx = new GeneralInfoTransactions();
   string assoSegRef = Helpers.PaxSegReference.SegReference.Where(x => x.Value == hotel.OrigSegmentAssociation.ToString()).FirstOrDefault().Key; //returns SEG1 for example.
   // The request is filled with the record locator from GetGeneralInfo and the segment reference
   // found above.
   GDSConnector.SendStructuredEntry(string.Format(GDS.AmadeusJALRATO.Resources.XMLQueriesStandard.HotelCompleteReservationDetails, tx.GetGeneralInfo().RecordLocator, assoSegRef));
   // On an error reply the hotel keeps whatever GetHotels already set.
   if (GDSCache.LastStructuredResponse.RawResponse.Descendants("messageErrorList").Any())
   {
    return; //if we get an error, we wont have the data we need to finish this ftn
   }

   // Each cancellation policy in a CXL category becomes one sentence holding the deadline and, if
   // present, the fee. For example, hour 18 and minutes 0 give "by 18:00:00". Currency "EUR" with
   // amount "50" gives ", otherwise EUR50 fee applies". The date text follows the current
   // culture's short date format.
   GDSCache.LastStructuredResponse.RawResponse.Descendants("hotelSalesRequirementsSection")?.Elements("hotelSalesRequCategorySection")?.Where(h => h.Element("pricingCategory").Element("itemDescriptionType").Value == "CXL").Elements("cancellationPoliciesSection").ToList().ForEach(cxp =>
  {
   XElement cDateTime = cxp.Element("cancellationDateTime").Element("dateTime");
   DateTime cancellationDate = new DateTime(Convert.ToInt32(cDateTime.Element("year").Value), Convert.ToInt32(cDateTime.Element("month").Value), Convert.ToInt32(cDateTime.Element("day").Value), Convert.ToInt32(cDateTime.Element("hour").Value), Convert.ToInt32(cDateTime.Element("minutes").Value), 0);
   XElement monetaryDetails = cxp.Element("cancellationFee")?.Element("monetaryDetails");
   // monetaryDetails is null when there is no cancellationFee element, and the line then gives only the deadline.
   hotel.ServiceCancellationInformation.Add("Cancel on " + cancellationDate.ToShortDateString() + " by " + cancellationDate.TimeOfDay.ToString() + " local hotel time" + (monetaryDetails == null ? string.Empty : ", otherwise " + monetaryDetails.Element("currency").Value + monetaryDetails.Element("amount").Value + " fee applies"));
  });
   // Free-text cancellation messages are appended after the policy sentences built above.
   GDSCache.LastStructuredResponse.RawResponse.Descendants("hotelSalesRequirementsSection")?.Elements("hotelSalesRequCategorySection")?.Where(h => h.Element("pricingCategory").Element("itemDescriptionType").Value == "CXL").Elements("infoMsgAndCancelPolicies")?.Elements("freeText")?.ToList().ForEach(cxn =>
  {
   hotel.ServiceCancellationInformation.Add(cxn.Value);
  });

   // Room description text from DES categories is appended to any description already read from
   // the DES option in GetHotels.
   GDSCache.LastStructuredResponse.RawResponse.Descendants("hotelSalesRequirementsSection")?.Elements("hotelSalesRequCategorySection")?.Where(h => h.Element("pricingCategory").Element("itemDescriptionType").Value == "DES").Elements("roomRateInfoSection")?.Elements("roomRateDescription")?.Elements("freeText")?.ToList().ForEach(rrd =>
  {
   hotel.RoomDescription.Add(rrd.Value);
  });

   // Only the first RAT category is used. Without one, total, breakdown and commission stay
   // untouched.
   XElement rateInformation = GDSCache.LastStructuredResponse.RawResponse.Descendants("hotelSalesRequirementsSection")?.Elements("hotelSalesRequCategorySection")?.Where(h => h.Element("pricingCategory").Element("itemDescriptionType").Value == "RAT").FirstOrDefault()?.Element("rateInformationSection");
   if (rateInformation != null)
   {
    XElement tariffInfo = rateInformation.Element("rateAmountInformation").Element("tariffInfo");
    // totalAmount replaces any earlier approximate total, including one from the TTL option.
    hotel.ApproximateTotal = new Pelvirio.ApplicationFramework.Models.General.Money() { AmountAsString = tariffInfo.Element("totalAmount").Value, Currency = tariffInfo.Element("currency").Value };
    hotel.ApproximateTotalProvidedByGDS = true;
    var rateChangeInfoList = rateInformation.Elements("rateChangeSection");
    // A breakdown is built only when there are at least two rate change sections. A single section
    // means one rate for the whole stay and adds nothing.
    if (rateChangeInfoList.Count() > 1)
    {
     rateChangeInfoList.ToList().ForEach(rcd =>
     {
      XElement rateAmt = rcd.Element("rateChangeAmountInformation").Element("monetaryDetails");
      var rateBreakdown = new Pelvirio.ApplicationFramework.Models.General.HotelRateBreakdown() { RateAmount = new Pelvirio.ApplicationFramework.Models.General.Money() { AmountAsString = rateAmt.Element("amount").Value, Currency = rateAmt.Element("currency").Value } };

      XElement rateChangePeriodInformation = rcd.Element("rateChangePeriodInformation");
      // Without period information the entry keeps its amount but has default dates.
      if (rateChangePeriodInformation != null)
      {
       XElement rateChangeFrom = rateChangePeriodInformation.Element("beginDateTime");
       XElement rateChangeUntil = rateChangePeriodInformation.Element("endDateTime");
       rateBreakdown.EffectiveDate = new DateTime(Convert.ToInt32(rateChangeFrom.Element("year").Value), Convert.ToInt32(rateChangeFrom.Element("month").Value), Convert.ToInt32(rateChangeFrom.Element("day").Value));
       rateBreakdown.ExpireDate = new DateTime(Convert.ToInt32(rateChangeUntil.Element("year").Value), Convert.ToInt32(rateChangeUntil.Element("month").Value), Convert.ToInt32(rateChangeUntil.Element("day").Value));
      }
      hotel.RateBreakdown.Add(rateBreakdown);
      hotel.RateBreakdownProvidedByGDS = true;
      hotel.RateChangesDuringStay = true;
     });
    }
    // Replaces the commission text from the COM option, and becomes null when any element on this
    // path is missing.
    hotel.CommissionInformation = rateInformation.Element("commissionSection")?.Element("commissionDescription")?.Element("freeText")?.Value;
   }
  }

  /// <summary>
  ///     Will add the Additional Information field to the hotel segment with the returned value of the HFS command.
  /// </summary>
  public void AddHotelDetailedInformation(Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Hotel hotel)
  {
   // Applies only to GDS hotels outside web services mode.
   if (hotel.Source != "GDS" || GDSConnector.WebServicesModeOn)
   {
    return; //not currently attempted in WS mode
   }
   // Stores the whole raw HFS response as one AdditionalInfo with Id "INFO". Each call appends
   // another entry.
   GDSConnector.SendCrypticEntry(string.Format("HFS{0}", hotel.OrigNumber), ignoreMore: true, makeVisible: true);
   hotel.AdditionalInfo.Add(new Pelvirio.ApplicationFramework.Models.General.AdditionalInfo() { Id = "INFO", Data = GDSCache.LastCrypticResponse.RawResponse });
  }

  /// <summary>
  ///     GetHotels reads the cancellation text and room description with the rest of the service information;
  ///     a hotel that has none yet is read here from its RTSVCH display. In web services mode GetHotels has
  ///     already read the complete reservation details, so there is nothing more to fetch.
  /// </summary>
  public void AddHotelCancellationInformation(Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Hotel hotel)
  {
   // Sends RTSVCH only for cryptic GDS hotels that have no cancellation lines yet, so a second
   // call does not add the lines again.
   if (hotel.Source == "GDS" && !GDSConnector.WebServicesModeOn && !hotel.ServiceCancellationInformation.Any())
   {
    GDSConnector.SendCrypticEntry(string.Format("RTSVCH{0}", hotel.OrigNumber), ignoreMore: true, makeVisible: true);
    AddCancellationSection(hotel);
   }
  }

  /// <summary>
  /// Reads the room description from RTSVCH for cryptic GDS hotels that have none yet. The RTSVCH
  /// entry is sent first because AddRoomDescriptionSection parses the last cryptic response.
  /// </summary>
  public void AddHotelRoomDescription(Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Hotel hotel)
  {
   if (hotel.Source == "GDS" && !GDSConnector.WebServicesModeOn && !hotel.RoomDescription.Any())
   {
    GDSConnector.SendCrypticEntry(string.Format("RTSVCH{0}", hotel.OrigNumber), ignoreMore: true, makeVisible: true);
    AddRoomDescriptionSection(hotel);
   }
  }

  /// <summary>
  ///     The cancellation lines of the RTSVCH display last sent.
  /// </summary>
  private void AddCancellationSection(Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Hotel hotel)
  {
    // Finds the section with the configured pattern named "Amadeus_HotelRTSVCH_CXLSection". Its
    // lines are split on Environment.NewLine with blank lines dropped. Lines starting with "MORE",
    // ")>", the reservation details header or a dash rule are skipped, and every other line is
    // appended as is.
    Match CXLSection = Regex.Match(GDSCache.LastCrypticResponse.RawResponse, SharedHelpers.ZENMETRAConfigHelper.RegExFromSOA("Amadeus_HotelRTSVCH_CXLSection"), RegexOptions.Singleline);
    if (CXLSection.Success)
    {
     foreach (string CXLLine in CXLSection.Value.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
     {
      if (!CXLLine.StartsWith("MORE"))
      {
       if (!CXLLine.StartsWith(")>"))
       {
	if (!CXLLine.StartsWith("+HOTEL COMPLETE RESERVATION DETAILS"))
	{
	 if (!CXLLine.StartsWith("-----"))
	 {
	  hotel.ServiceCancellationInformation.Add(CXLLine);
	 }
	}
       }
      }
     }
    }
  }

  /// <summary>
  ///     The room description lines of the RTSVCH display last sent.
  /// </summary>
  private void AddRoomDescriptionSection(Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Hotel hotel)
  {
     // Uses the configured pattern named "Amadeus_HotelRTSVCH_DESSection" with the same four line
     // filters as the cancellation section. It splits on "\r\n" only, so blank lines stay in the
     // description.
     Match DESSection = Regex.Match(GDSCache.LastCrypticResponse.RawResponse, SharedHelpers.ZENMETRAConfigHelper.RegExFromSOA("Amadeus_HotelRTSVCH_DESSection"), RegexOptions.Singleline);
     if (DESSection.Success)
     {
      foreach (string DESLine in DESSection.Value.Split(new[] { "\r\n" }, StringSplitOptions.None)) //we dont want to remove blank lines as that is how the description is laid out
      {
       if (!DESLine.StartsWith("MORE"))
       {
	if (!DESLine.StartsWith(")>"))
	{
	 if (!DESLine.StartsWith("+HOTEL COMPLETE RESERVATION DETAILS"))
	 {
	  if (!DESLine.StartsWith("-----"))
	  {
	   hotel.RoomDescription.Add(DESLine);
	  }
	 }
	}
       }
      }
     }
  }

  /// <summary>
  /// Builds one passive hotel per "HU" itinerary entry from its travelProduct fields and free text,
  /// with no GDS request.
  /// </summary>
  public List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Hotel> GetPassiveHotels()
  {
   Passengers = null;
   List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Hotel> results = new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Hotel>();
   foreach (XElement itineraryInfo in GDSCache.GDSPNR.Descendants("originDestinationDetails").Descendants("itineraryInfo").Where(ii => ii.Element("elementManagementItinerary").Element("segmentName").Value == "HU"))
   {
    XElement travelProduct = itineraryInfo.Element("travelProduct");
    Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Hotel newHotel = new Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Hotel();

    // The long free text is kept in OrigData, which AddPassiveHotelOptions parses for name,
    // address and options.
    newHotel.OrigData = itineraryInfo.Element("itineraryFreetext").Element("longFreetext").Value;
    newHotel.OrigNumber = Convert.ToInt32(itineraryInfo.Element("elementManagementItinerary").Element("lineNumber").Value);
    newHotel.OrigSegmentAssociation = new Pelvirio.ApplicationFramework.Models.General.StarString(GDSCache.AssociationsAndCharacter, itineraryInfo.Element("elementManagementItinerary").Element("lineNumber").Value);

    // depDate and arrDate are read in ddMMyy format, so both dates start at midnight until an
    // arrival time is added.
    newHotel.StartDateTime = SharedHelpers.DateTimeConverter.ConvertSpecificFormat(travelProduct.Element("product").Element("depDate").Value, "ddMMyy");
    newHotel.StartPoint = travelProduct.Element("boardpointDetail").Element("cityCode").Value;
    newHotel.Status = new Pelvirio.ApplicationFramework.Models.General.Status() { Code = itineraryInfo.Element("relatedProduct").Element("status").Value };
    newHotel.Vendor = new Pelvirio.ApplicationFramework.Models.General.Vendor() { Code = travelProduct.Element("companyDetail").Element("identification").Value, Type = Models.General.Vendor.VendorType.Operating };
    newHotel.IsPassive = true;
    newHotel.EndDateTime = SharedHelpers.DateTimeConverter.ConvertSpecificFormat(travelProduct.Element("product").Element("arrDate").Value, "ddMMyy");
    newHotel.NumberOfRooms = Convert.ToInt32(itineraryInfo.Element("relatedProduct").Element("quantity").Value);
    // Compares the local current time with the end date at midnight, so a stay counts as past once
    // its checkout day has begun.
    newHotel.IsPast = System.DateTime.Now > newHotel.EndDateTime;

    AddPassiveHotelOptions(newHotel);

    results.Add(newHotel);
   }
   return results;
  }

  /// <summary>
  /// Each match of the configured pattern named "Amadeus_HotelPassiveOptions" may fill several
  /// fields through its named groups. Groups are checked in a fixed order, so within one match
  /// NamedHotel overrides HotelName, RoomRateOverride overrides AmountOverride, and RoomType
  /// overrides RoomOverride. A later match overwrites earlier single values.
  /// </summary>
  private static void AddPassiveHotelOptions(Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Hotel newHotel)
  {
   var options = Regex.Matches(newHotel.OrigData, SharedHelpers.ZENMETRAConfigHelper.RegExFromSOA("Amadeus_HotelPassiveOptions"));
   foreach (Match m in options)
   {
    if (m.Groups["HotelName"].Success)
    {
     newHotel.Name = m.Groups["HotelName"].Value;
    }
    // This block runs for every match once Name is set, so a name taken from an earlier match is
    // checked again. After the first split it no longer contains the separator.
    if (!string.IsNullOrEmpty(newHotel.Name))
    {
     // The three-character "HN-" prefix is removed.
     if (newHotel.Name.StartsWith("HN-")) //this line is used to determine if the hotel is being placed on request.
     {
      newHotel.Name = newHotel.Name.Substring(3);
     }
     // The first comma part becomes the name and AddressData is replaced with a new list. Parts
     // starting with "CF-" give the confirmation number, "TEL" and "FAX" give phone and fax with
     // leading dashes trimmed, and anything else is address. For example, "ABC,CF-12,TEL-34,MAIN
     // ST" gives name "ABC", confirmation "12", phone "34" and address "MAIN ST".
     if (newHotel.Name.Contains(','))
     {
      string[] commaSplit = newHotel.Name.Split(',');
      newHotel.Name = commaSplit[0];
      newHotel.Address.AddressData = new List<string>();
      for (int i = 1; i < commaSplit.Length; i++)
      {
       if (commaSplit[i].StartsWith("CF-"))
       {
	newHotel.ConfirmationNumber = commaSplit[i].Remove(0, 3);
       }
       else if (commaSplit[i].StartsWith("TEL"))
       {
	newHotel.PhoneNumber = commaSplit[i].Remove(0, 3).TrimStart('-');
       }
       else if (commaSplit[i].StartsWith("FAX"))
       {
	newHotel.FaxNumber = commaSplit[i].Remove(0, 3).TrimStart('-');
       }
       else //they must be address information. we will treat them as address Data then
       {
	newHotel.Address.AddressData.Add(commaSplit[i]);
       }
      }
     }
     else if (newHotel.Name.Contains('*')) //some GUESS entries are formatted differently than the model RIR 'cf-' entries. This section will adjust for this.
     {
      string[] splitAtStars = newHotel.Name.Split('*');
      newHotel.Name = splitAtStars[0];
      newHotel.Address.AddressData = new List<string>();
      for (int i = 1; i < splitAtStars.Length; i++)
      {
       if (splitAtStars[i].StartsWith("CF-"))
       {
	newHotel.ConfirmationNumber = splitAtStars[i].Remove(0, 3);
       }
       else if (splitAtStars[i].StartsWith("TEL"))
       {
	newHotel.PhoneNumber = splitAtStars[i].Remove(0, 3).TrimStart('-');
       }
       else if (splitAtStars[i].StartsWith("FAX"))
       {
	newHotel.FaxNumber = splitAtStars[i].Remove(0, 3).TrimStart('-');
       }
       else //they must be address information. we will treat them as address Data then
       {
	newHotel.Address.AddressData.Add(splitAtStars[i]);
       }
      }
     }
    }
    if (m.Groups["NamedHotel"].Success)
    {
     newHotel.Name = m.Groups["NamedHotel"].Value;
    }
    if (m.Groups["AccountInformation"].Success)
    {
     newHotel.AccountingInformation = m.Groups["AccountInformation"].Value;
    }
    if (m.Groups["AmountOverride"].Success)
    {
     newHotel.Rate = new Pelvirio.ApplicationFramework.Models.General.Money() { AmountAsString = m.Groups["AOAmount"].Value, Currency = m.Groups["AOCurrency"].Value };
    }
    if (m.Groups["ArrivalInfo"].Success)
    {
     newHotel.CheckInAssocFlightArrivePoint = m.Groups["ArriveAirport"].Value;
     newHotel.CheckInAssocFlightArriveTerminal = m.Groups["Terminal"].Value;
     newHotel.CheckInAssocFlightDepartPoint = m.Groups["DepartAirport"].Value;
     newHotel.CheckInAssocFlightNumber = m.Groups["FltNum"].Value;
     newHotel.CheckInAssocFlightVendor = m.Groups["Airline"].Value;
     // The arrival time is added to the start date, which is at midnight, so an ArriveTime of
     // 15:30 gives a start at 15:30 on that date.
     DateTime time = SharedHelpers.DateTimeConverter.ConvertTimeOnly(m.Groups["ArriveTime"].Value);
     newHotel.StartDateTime = newHotel.StartDateTime.AddHours(time.Hour).AddMinutes(time.Minute);
    }
    if (m.Groups["BookingCode"].Success)
    {
     newHotel.BookingCode = m.Groups["BookingCode"].Value;
    }
    if (m.Groups["BookingSource"].Success)
    {
     newHotel.BookingSource = m.Groups["BookingSource"].Value;
    }
    if (m.Groups["BookedVia"].Success)
    {
     newHotel.BookedVia = m.Groups["BookedVia"].Value;
    }
    if (m.Groups["CorporateDiscount"].Success)
    {
     newHotel.CorporateID = m.Groups["CorporateDiscount"].Value;
    }
    if (m.Groups["ConfirmationNumber"].Success)
    {
     newHotel.ConfirmationNumber = m.Groups["ConfirmationNumber"].Value;
    }
    if (m.Groups["Crib"].Success)
    {
     newHotel.CribOrCotCharge = new Pelvirio.ApplicationFramework.Models.General.Money() { AmountAsString = m.Groups["CRAmount"].Value, Currency = m.Groups["CRCurrency"].Value };
     newHotel.CribOrCotRequested = m.Groups["CRNumber"].Value;
    }
    if (m.Groups["Deposit"].Success)
    {
     newHotel.DepositDetails = m.Groups["Deposit"].Value;
    }
    if (m.Groups["ExtraCharge"].Success)
    {
     newHotel.ExtraAdultExistingBeddingCharge = new Pelvirio.ApplicationFramework.Models.General.Money() { AmountAsString = m.Groups["EXAmount"].Value, Currency = m.Groups["EXCurrency"].Value };
     // Convert.ToInt32 throws a FormatException when the number group is not numeric. The same
     // holds for the other count groups.
     newHotel.ExtraAdultsExistingBedding = Convert.ToInt32(m.Groups["EXNumber"].Value);
    }
    if (m.Groups["FrequentTraveller"].Success)
    {
     newHotel.FrequentTraveller = m.Groups["FrequentTraveller"].Value;
    }
    if (m.Groups["Guarantee"].Success)
    {
     newHotel.Guarantee = m.Groups["Guarantee"].Value;
    }
    if (m.Groups["CustomerID"].Success)
    {
     newHotel.CustomerID = m.Groups["CustomerID"].Value;
    }
    if (m.Groups["NumberOfRooms"].Success)
    {
     newHotel.NumberOfRooms = Convert.ToInt32(m.Groups["NumberOfRooms"].Value);
    }
    if (m.Groups["RateQuoted"].Success)
    {
     newHotel.RateQuoted = new Pelvirio.ApplicationFramework.Models.General.Money() { AmountAsString = m.Groups["RQAmount"].Value, Currency = m.Groups["RQCurrency"].Value };
    }
    if (m.Groups["RollAwayAdult"].Success)
    {
     newHotel.RollAwayBedAdultCharge = new Pelvirio.ApplicationFramework.Models.General.Money() { AmountAsString = m.Groups["RAAmount"].Value, Currency = m.Groups["RACurrency"].Value };
     newHotel.RollAwayBedAdult = Convert.ToInt32(m.Groups["RANumber"].Value);
    }
    if (m.Groups["RollAwayChild"].Success)
    {
     newHotel.RollAwayBedChildCharge = new Pelvirio.ApplicationFramework.Models.General.Money() { AmountAsString = m.Groups["RCAmount"].Value, Currency = m.Groups["RCCurrency"].Value };
     newHotel.RollAwayBedChild = Convert.ToInt32(m.Groups["RCNumber"].Value);
    }
    if (m.Groups["RoomOverride"].Success)
    {
     newHotel.RoomRateCode = m.Groups["RoomOverride"].Value;
    }
    if (m.Groups["RoomRateOverride"].Success)
    {
     newHotel.Rate = new Pelvirio.ApplicationFramework.Models.General.Money() { AmountAsString = m.Groups["RROAmount"].Value, Currency = m.Groups["RROCurrency"].Value };
    }
    if (m.Groups["RoomType"].Success)
    {
     newHotel.RoomRateCode = m.Groups["RoomType"].Value;
    }
    if (m.Groups["SavingAmount"].Success)
    {
     newHotel.SavingAmount = m.Groups["SavingAmount"].Value;
    }
    // The SavingPercent group only signals presence; the number itself comes from the
    // PercentAmount group.
    if (m.Groups["SavingPercent"].Success)
    {
     newHotel.SavingPercent = Convert.ToInt32(m.Groups["PercentAmount"].Value);
    }
    if (m.Groups["SpecialInformation"].Success)
    {
     newHotel.SpecialInformation = m.Groups["SpecialInformation"].Value;
    }
   }
  }

  /// <summary>
  /// Fills the fields common to basic and full hotels from one itineraryInfo. T may be HotelBasic
  /// or any subclass with a parameterless constructor, so GetHotels can extend the result.
  /// </summary>
  private T GetBasicHotelInfo<T>(XElement item) where T : Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.HotelBasic, new()
  {
   XElement travelProduct = item.Element("travelProduct");
   XElement hotelProduct = item.Element("hotelProduct");
   XElement hotelReservationInfo = item.Element("hotelReservationInfo");
   XElement requestedStartDateTime = hotelReservationInfo.Element("requestedDates").Element("beginDateTime");
   XElement requestedEndDateTime = hotelReservationInfo.Element("requestedDates").Element("endDateTime");
   // Month and day are left-padded to two digits before parsing as yyyyMMdd, so month "7" and day
   // "4" become "07" and "04".
   string startDate = string.Format("{0}{1}{2}", requestedStartDateTime.Element("year").Value, requestedStartDateTime.Element("month").Value.PadLeft(2, '0'), requestedStartDateTime.Element("day").Value.PadLeft(2, '0'));
   string endDate = string.Format("{0}{1}{2}", requestedEndDateTime.Element("year").Value, requestedEndDateTime.Element("month").Value.PadLeft(2, '0'), requestedEndDateTime.Element("day").Value.PadLeft(2, '0'));
   // Reads the passenger associations of this segment, which later decide whose names GetHotels
   // copies in.
   Helpers.AssociationsConverter assocs = new Helpers.AssociationsConverter(item);
   T returnHotel = new T();
   returnHotel.ConfirmationNumber = hotelReservationInfo.Element("cancelOrConfirmNbr").Element("reservation").Element("controlNumber").Value;
   returnHotel.EndDateTime = SharedHelpers.DateTimeConverter.ConvertSpecificFormat(endDate, "yyyyMMdd");
   returnHotel.Name = hotelReservationInfo.Element("hotelPropertyInfo").Element("hotelName").Value;
   returnHotel.NumberOfOccupants = Convert.ToInt32(hotelProduct.Element("hotelRoom").Element("occupancy").Value);
   returnHotel.NumberOfRooms = Convert.ToInt32(item.Element("relatedProduct").Element("quantity").Value);
   // Structured hotels carry no free text, unlike passive ones.
   returnHotel.OrigData = "";
   returnHotel.OrigNumber = Convert.ToInt32(item.Element("elementManagementItinerary").Element("lineNumber").Value);
   returnHotel.OrigSegmentAssociation = new Pelvirio.ApplicationFramework.Models.General.StarString(GDSCache.AssociationsAndCharacter, item.Element("elementManagementItinerary").Element("lineNumber").Value);
   returnHotel.OrigPassengerAssociation = assocs.Passengers;
   returnHotel.PropertyNumber = hotelProduct.Element("property").Element("code").Value;
   returnHotel.StartPoint = travelProduct.Element("boardpointDetail").Element("cityCode").Value;
   returnHotel.StartDateTime = SharedHelpers.DateTimeConverter.ConvertSpecificFormat(startDate, "yyyyMMdd");
   returnHotel.Status = new Pelvirio.ApplicationFramework.Models.General.Status() { Code = item.Element("relatedProduct").Element("status").Value };
   returnHotel.Vendor = new Pelvirio.ApplicationFramework.Models.General.Vendor() { Code = travelProduct.Element("companyDetail").Element("identification").Value, Type = Models.General.Vendor.VendorType.Operating };
   T result = returnHotel;
   // Same past-stay rule as for passive hotels: the end date at midnight compared with local now.
   result.IsPast = DateTime.Now > result.EndDateTime;
   return result;
  }
  #endregion
 }
}
