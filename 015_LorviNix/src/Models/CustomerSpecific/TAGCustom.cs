/*
 * Enriches the booking segments already stored in the shared data dictionary by reading free-text
 * remarks and writing what they contain into segment fields and custom properties. The work runs
 * in a fixed order: hotels, then flights, then the hotel-rate flag, then passive cars, then
 * ancillaries. Hotel remarks and ancillary remarks that were read into fields are removed from
 * their segment, and some flight service requests are removed as well. The dictionary must already
 * hold "Hotels", "Flights", "Cars" and "Ancillaries" as List<Segment>, or the lookups and casts
 * throw before anything is changed.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace LorviNix.Models.CustomerSpecific
{
    /// <summary>
    /// Holds the per-customer settings read when the itinerary is built: the selected office, and a
    /// flag that BuildDataDictionaryCustomerSpecific sets from the booking's general remarks.
    /// </summary>
    public class TAGCustom
    {
        /// <summary>
        /// Falls back to "London" when no office is selected and when the selected office has a
        /// null LocationName.
        /// </summary>
        public string TAGLocation => TAGOfficeLocationSelected?.LocationName ?? "London";
        public TAGOfficeLocation TAGOfficeLocationSelected { get; set; }
        /// <summary>
        /// Stays false until BuildDataDictionaryCustomerSpecific runs, which overwrites it on every
        /// call, so one instance reused for a second booking does not keep the first booking's
        /// value.
        /// </summary>
        public bool TAGHideHotelRate { get; set; } = false;
        // Remarks and host dates are written with English month names, whatever the machine's culture.
        private static readonly CultureInfo EnglishCulture = new CultureInfo("en-US");
        /// <summary>
        /// Mutates the segment objects held in DataDictionary and the SMTP settings on _model in
        /// place, and returns nothing. Each kind of segment is handled in its own loop, and no step
        /// reads the result of another.
        /// </summary>
        public void BuildDataDictionaryCustomerSpecific(List<Segment> segments, Dictionary<string, object> DataDictionary, ItineraryGenerateOptions _model)
        {
            // Dictionary.Add throws ArgumentException if "TAGDetails" is already present, so this
            // method can run only once against a given dictionary.
            DataDictionary.Add("TAGDetails", _model.TAGDetails);

            // The agent's address is the BCC only where the configuration names none.
            if (_model.SMTPSettings != null && string.IsNullOrEmpty(_model.SMTPSettings.BccEmailAddress))
            {
                // The SMTP settings object on the shared model is changed here, so the BCC address
                // stays set for later sends that use the same model.
                _model.SMTPSettings.BccEmailAddress = _model.FromEmail;
            }

            // Set Hotel Information to Hotel Object
            foreach (Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Hotel hot in (List<Segment>)DataDictionary["Hotels"])
            {
                // Remarks that are read are collected here and removed only after the loop,
                // because removing them while the foreach enumerates AssociatedRemarks would
                // change the collection being enumerated.
                List<string> usedRemark = new List<string>();
                foreach (string hotRemark in hot.AssociatedRemarks)
                {
                    // The pattern is not anchored, so a label can appear anywhere in the remark,
                    // and Regex.Match returns only the leftmost match. For example, "CITY:LONDON"
                    // sets only the City group to "LONDON", and "CANC POLICY/24HRS" sets only
                    // CancelText to "24HRS". The separator after CXL or CANC POLICY may be a
                    // colon, a dot or a slash.
                    var match = Regex.Match(hotRemark, @"(CXL|CANC\x20POLICY)[:\./](?<CancelText>.*)|(ADDRESS\x202:(?<Address2>.*))|(CITY:(?<City>.*))|(POSTCODE:(?<PostCode>.*))|CHECK IN TIME:(?<ChkInTm>.*)|CHECK OUT TIME:(?<ChkOutTm>.*)");
                    if (match.Groups["CancelText"].Success)
                    {
                        // A later cancellation remark for the same hotel overwrites an earlier
                        // one, so the last one wins.
                        hot.RoomCancellationInformation = match.Groups["CancelText"].Value;
                        usedRemark.Add(hotRemark);
                    }
                    if (match.Groups["Address2"].Success)
                    {
                        hot.Address.AddressData.Add(match.Groups["Address2"].Value);
                        usedRemark.Add(hotRemark);
                    }
                    if (match.Groups["City"].Success)
                    {
                        hot.Address.AddressData.Add(match.Groups["City"].Value);
                        usedRemark.Add(hotRemark);
                    }
                    if (match.Groups["PostCode"].Success)
                    {
                        hot.Address.AddressData.Add(match.Groups["PostCode"].Value);
                        usedRemark.Add(hotRemark);
                    }
                    if (match.Groups["ChkInTm"].Success)
                    {
                        // Keeps the hotel's date, formatted as yyyyMMdd, and takes the time of day
                        // from the remark, so only the time component comes from the check-in
                        // text.
                        hot.StartDateTime = DateTimeConverter.ConvertHostFormat(hot.StartDateTime.ToString("yyyyMMdd"), match.Groups["ChkInTm"].Value, true, false);
                        usedRemark.Add(hotRemark);
                    }
                    if (match.Groups["ChkOutTm"].Success)
                    {
                        hot.EndDateTime = DateTimeConverter.ConvertHostFormat(hot.EndDateTime.ToString("yyyyMMdd"), match.Groups["ChkOutTm"].Value, true, false);
                        usedRemark.Add(hotRemark);
                    }
                }
                // Removes each remark that was read into a field, so it no longer appears among
                // the hotel's free-text remarks.
                foreach (string used in usedRemark)
                {
                    hot.AssociatedRemarks.Remove(used);
                }
            }

            // GeneralRemarks is read many times below, once per flight in the lookups and once for
            // the hide-rate flag.
            var GeneralRemarks = _model.gds.RemarkTransactions.GetGeneralRemarks();
            var Flights = (List<Segment>)DataDictionary["Flights"];
            // Both Where queries are deferred and are evaluated again at each Any() call inside
            // the flight loop; they act only as tests of whether such remarks exist.
            var eglobalEnum = GeneralRemarks.Where(np => np.OrigData.StartsWith("EGLOBAL PNR"));
            var ndcEnum = GeneralRemarks.Where(np => np.OrigData.StartsWith("NDC-"));

            foreach (Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Flight flt in Flights)
            {
                // The EGLOBAL lookup runs only when at least one general remark starts with
                // "EGLOBAL PNR".
                if (eglobalEnum.Any())
                {
                    // Builds the key from flight number, booking class, date, origin and
                    // destination. For example, flight "123" in class "Y" on 5 March from LHR to
                    // JFK gives "123Y 05MAR LHR JFK". The date uses English month names in upper
                    // case, so the key does not depend on the machine's culture.
                    var flightRemark = GeneralRemarks.FirstOrDefault(np => np.OrigData.Contains(flt.FlightNumber + flt.BookingClass + " " + flt.StartDateTime.ToString("ddMMM", EnglishCulture).ToUpper() + " " + flt.StartPointIATA.Code + " " + flt.EndPointIATA.Code));
                    if (flightRemark != null)
                    {
                        //EGLOBAL PNR
                        string vendorCode = flightRemark.OrigData.Substring(0, 2);
                        // The carrier code is the first two characters of the matched remark, and
                        // it replaces whatever vendor the flight had before.
                        flt.Vendor = new Pelvirio.ApplicationFramework.Models.General.Vendor() { Code = vendorCode };
                        // The trailing space after the code keeps "AIRLINE LOCATOR AB " from
                        // matching a remark for a code that only starts with those two letters.
                        var locatorRemark = GeneralRemarks.FirstOrDefault(np => np.OrigData.StartsWith("AIRLINE LOCATOR " + vendorCode + " "));
                        if (locatorRemark != null)
                        {
                            // Takes the slice of the remark that begins at its last space, with
                            // every dot removed.
                            flt.VendorLocator = locatorRemark.OrigData.Substring(locatorRemark.OrigData.LastIndexOf(" ")).Replace(".", "");
                        }
                    }
                }

                // Runs after the EGLOBAL step, so a vendor code set there can also trigger this
                // step. Only flights whose vendor code is still "YY" are looked up in the NDC
                // remarks.
                if (flt.Vendor.Code == "YY" && ndcEnum.Any())
                {
                    // The segment group matches the flight's OrigNumber exactly, not followed by
                    // another digit, so the NDC remark is tied to this flight by segment number.
                    // When several NDC remarks match, the last one wins.
                    string pattern = string.Format(@"(?<CarrierCode>[A-Z]{{2}})\*(?<CarrierName>[A-Z\s]*)\/[A-Z]{{2}}\/S(?<Segment>{0})(?!\d)", flt.OrigNumber);

                    foreach (var yyItem in ndcEnum)
                    {
                        var match = Regex.Match(yyItem.OrigData, pattern);
                        if (match.Success)
                        {
                            // For example, a remark containing "AB*SAMPLE AIR/CD/S3" with
                            // OrigNumber 3 sets Code "AB" and Name "SAMPLE AIR". The pattern also
                            // allows a name with trailing spaces or an empty name.
                            flt.Vendor = new Pelvirio.ApplicationFramework.Models.General.Vendor() { Code = match.Groups["CarrierCode"].Value, Name = match.Groups["CarrierName"].Value };
                        }
                    }
                }

                // Selects service requests whose code starts with "TK" or equals "OTHS" exactly.
                var droppedRequests = flt.ServiceRequests.Where(sr => sr.Code.StartsWith("TK") || sr.Code == "OTHS");
                if (droppedRequests.Any())
                {
                    // The deferred query is copied into a separate list first, because removing
                    // items from ServiceRequests while the Where query still enumerates it would
                    // change the collection being enumerated.
                    List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests.SSR> ssrToRemove = new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests.SSR>();
                    foreach (var request in droppedRequests)
                    {
                        ssrToRemove.Add(request);
                    }

                    foreach (var rem in ssrToRemove)
                    {
                        flt.ServiceRequests.Remove(rem);
                    }
                }
            }

            // True only when a general remark equals this text exactly; a remark with extra spaces
            // or other text does not match.
            TAGHideHotelRate = GeneralRemarks.Any(np => np.OrigData == "I2X*HTLPRICE HIDE");

            foreach (Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Car car in (List<Segment>)DataDictionary["Cars"])
            {
                // Only passive cars get rate text; a null IsPassive counts as not passive.
                if (car.IsPassive.GetValueOrDefault())
                {
                    //Find PAS rate that is not 'NET' type
                    string priceElReg = @"(?<=\/RT-)(?<Currency>\w{3})?(?<Amount>\d+\.?\d{0,3})(?<RateType>[A-Z]{2})?";

                    // The lookbehind requires "/RT-" just before the match. For example,
                    // "/RT-GBP45.00DA" gives Currency "GBP", Amount "45.00" and RateType "DA".
                    // When no three-letter currency precedes the digits, the optional Currency
                    // group is skipped and Amount starts right after "/RT-".
                    var priceElMatch = Regex.Match(car.OrigData, priceElReg);
                    if (priceElMatch.Success)
                    {
                        string rateelement = string.Empty;

                        // A rate type that is missing, or that is not DA, WK or MO, leaves the
                        // text empty.
                        switch (priceElMatch.Groups["RateType"].Value)
                        {
                            case "DA":
                                rateelement = "(Approx cost per day)";
                                break;
                            case "WK":
                                rateelement = "(Approx cost per week)";
                                break;
                            case "MO":
                                rateelement = "(Approx cost per month)";
                                break;
                        }

                        // The indexer sets the key whether or not it already exists, so the
                        // property is present, possibly empty, for every passive car whose data
                        // has an /RT- rate.
                        car.CustomProperties["TAGPASCarRateText"] = rateelement;

                    }
                }
            }

            //Add Custom Properties to Ancillary SSR For NDC Ancillary services
            foreach (Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Ancillary anc in (List<Segment>)DataDictionary["Ancillaries"])
            {
                if (anc.OrigData.StartsWith("-/**"))//Fix first line of code for NDC SSR's
                {
                    anc.OrigData = anc.OrigData.Replace("-/**", "");
                }

                string[] array = anc.OrigData.Split('/');//Get array of properties from SSR can be used for NDC services and then ordinary SSR
                for (int i = 0; i < array.Count(); i++)
                {
                    // Replace removes every "**" in an element that ends with "**", so the
                    // example's "1100**" becomes "1100".
                    if (array[i].EndsWith("**"))//Remove the tail "**"
                    {
                        array[i] = array[i].Replace("**", "");
                    }
                }

                // Split always returns at least one element, so indexing the last element cannot
                // go out of range, even for empty data.
                if (array[array.Length - 1].StartsWith("BS-GS"))//Special case for Ground Span
                {
                    array[0] = "GROUNDSPAN";
                }

                if (array[array.Length - 1].StartsWith("GZID"))//Special case for TAG Ground Span
                {
                    array[0] = "GROUNDSPAN";
                }
                // array[0] is the type code that the switch below uses, after any GROUNDSPAN
                // override.
                anc.CustomProperties.Add("TAGAncilType", array[0]);
                anc.CustomProperties.Add("TAGVendorName", "");
                anc.CustomProperties.Add("TAGConfirmation", "");
                anc.CustomProperties.Add("TAGStartAddress", "");
                anc.CustomProperties.Add("TAGEndAddress", "");
                anc.CustomProperties.Add("TAGFreeText", "");
                anc.CustomProperties.Add("TAGCabinType", "");
                anc.CustomProperties.Add("TAGGreeter", "");
                anc.CustomProperties.Add("TAGLimoDriver", "");
                anc.CustomProperties.Add("TAGRate", "");
                // Collects remarks read by the LIM, RES, CAB, FER, CRU and MAS cases. The other
                // cases leave their remarks in place.
                List<string> assRemarkUsed = new List<string>();//For castes where we have associated with remarks
                switch (array[0])
                {
                    #region LIM
                    case "LIM":
                        string limouzineReg = @"LIM/(?<Vendor>[A-Z0-9\x20]*)/(?<StartTime>\d{3,4})?/(?<EndDate>.{4,5})?/(?<EndTime>\d+)?\*\*(/CF-(?<ConfNum>.*))?";
                        foreach (Match match in Regex.Matches(anc.OrigData, limouzineReg))
                        {
                            if (match.Groups["Vendor"].Success)
                            {
                                anc.CustomProperties["TAGVendorName"] = match.Groups["Vendor"].Value;
                            }
                            if (match.Groups["StartTime"].Success)
                            {
                                // Combines the ancillary's existing date, formatted as yyyyMMdd,
                                // with the three- or four-digit start time.
                                anc.StartDateTime = DateTimeConverter.ConvertLongHostFormat(anc.StartDateTime.ToString("yyyyMMdd"), match.Groups["StartTime"].Value);
                            }
                            if (match.Groups["EndDate"].Success)
                            {
                                var endTm = match.Groups["EndTime"].Success ? match.Groups["EndTime"].Value : "";
                                // When EndDate is present, the end date and time both come from
                                // the data, and the end time is an empty string if none was given.
                                anc.EndDateTime = DateTimeConverter.ConvertHostFormat(match.Groups["EndDate"].Value, endTm, true, false);
                            }
                            // Without an end date, the end time is placed on the start date.
                            // StartDateTime may already have been updated above, but only its date
                            // part is used here.
                            if (match.Groups["EndTime"].Success && !match.Groups["EndDate"].Success)
                            {
                                anc.EndDateTime = DateTimeConverter.ConvertLongHostFormat(anc.StartDateTime.ToString("yyyyMMdd"), match.Groups["EndTime"].Value);
                            }
                            if (match.Groups["ConfNum"].Success)
                            {
                                anc.CustomProperties["TAGConfirmation"] = match.Groups["ConfNum"].Value;
                            }
                        }

                        foreach (string ssrRem in anc.AssociatedRemarks)
                        {
                            // A remark without a colon splits into one part and is neither used
                            // nor removed. Several pickup remarks are joined, each followed by a
                            // space; for example, "PICK UP:10 HIGH ST" adds "10 HIGH ST ".
                            if (ssrRem.StartsWith("PICKUP") || ssrRem.StartsWith("PICK UP:"))
                            {
                                // Only the text between the first and second colon is kept.
                                string[] spl = ssrRem.Split(':');
                                if (spl.Count() > 1)
                                {
                                    anc.CustomProperties["TAGStartAddress"] += spl[1] + " ";
                                    assRemarkUsed.Add(ssrRem);
                                }
                            }

                            if (ssrRem.StartsWith("DROP") || ssrRem.StartsWith("DROP OFF:"))
                            {
                                string[] spl = ssrRem.Split(':');
                                if (spl.Count() > 1)
                                {
                                    anc.CustomProperties["TAGEndAddress"] += spl[1] + " ";
                                    assRemarkUsed.Add(ssrRem);
                                }
                            }

                            // Unlike pickup and drop-off, a later driver remark replaces an
                            // earlier one instead of being appended.
                            if (ssrRem.StartsWith("DRIVER:"))
                            {
                                anc.CustomProperties["TAGLimoDriver"] = ssrRem.Replace("DRIVER:", "");
                                assRemarkUsed.Add(ssrRem);
                            }
                        }
                        break;
                    #endregion

                    #region GROUNDSPAN & GSALP
                    case "GROUNDSPAN":
                        // This first form requires the data to start with "-", takes a rate with
                        // exactly two decimals and no currency, and ends the drop-off just before
                        // a "/" followed by a digit. Pickup and drop-off stop at their lookaheads.
                        var matchGs = Regex.Matches(anc.OrigData, "^-(?<GSVendor>.*)-TEL\\s(?<Tel>[0-9-]*)/RATE-(?<Rate>\\d*\\.\\d{2})/CONF-(?<Conf>.*(?=/PICKUP))/PICKUP-(?<PickUp>.*(?=\\sAT\\s))\\sAT\\s(?<PUTime>\\d{4}(?:A|P))/DROPOFF-(?<DropOff>.*(?=/\\d))");
                        if (matchGs.Count > 0)
                        {
                            foreach (Match match in matchGs)
                            {
                                if (match.Groups["Tel"].Success)
                                {
                                    anc.CustomProperties["TAGVendorName"] = $"{match.Groups["GSVendor"].Value} - Telephone : {match.Groups["Tel"].Value}";
                                }
                                if (match.Groups["Rate"].Success)
                                {
                                    anc.CustomProperties["TAGRate"] = match.Groups["Rate"].Value;
                                }
                                if (match.Groups["Conf"].Success)
                                {
                                    anc.CustomProperties["TAGConfirmation"] = match.Groups["Conf"].Value;
                                }
                                if (match.Groups["PickUp"].Success)
                                {
                                    anc.CustomProperties["TAGStartAddress"] = match.Groups["PickUp"].Value;
                                }
                                if (match.Groups["PUTime"].Success)
                                {
                                    // PUTime is four digits plus A or P, for example "0930A".
                                    // Substring(4) passes the "A" or "P" separately, and the date
                                    // is taken from the ancillary as ddMMM in English, for example
                                    // "05MAR".
                                    anc.StartDateTime = DateTimeConverter.ConvertHostFormat(anc.StartDateTime.ToString("ddMMM", EnglishCulture), match.Groups["PUTime"].Value, match.Groups["PUTime"].Value.Substring(4), true);
                                }
                                if (match.Groups["DropOff"].Success)
                                {
                                    anc.CustomProperties["TAGEndAddress"] = match.Groups["DropOff"].Value;
                                }
                            }
                        }
                        else
                        {
                            // Tried only when the first form finds no match. This form starts with
                            // "/", allows a three-letter currency and an optional space before the
                            // rate, and ends the drop-off before "/GZID".
                            foreach (Match match in Regex.Matches(anc.OrigData, "^/(?<GSVendor>.*)-TEL\\s(?<Tel>[0-9-]*)/RATE-(?<Currency>\\w{3})\\s?(?<Rate>\\d*\\.\\d{2})/CONF-(?<Conf>.*(?=/PICKUP))/PICKUP-(?<PickUp>.*(?=\\sAT\\s))\\sAT\\s(?<PUTime>\\d{4}(?:A|P))/DROPOFF-(?<DropOff>.*(?=\\/GZID))"))
                            {
                                if (match.Groups["Tel"].Success)
                                {
                                    anc.CustomProperties["TAGVendorName"] = $"{match.Groups["GSVendor"].Value} - Telephone : {match.Groups["Tel"].Value}";
                                }
                                if (match.Groups["Rate"].Success)
                                {
                                    anc.CustomProperties["TAGRate"] = match.Groups["Rate"].Value;
                                }
                                if (match.Groups["Conf"].Success)
                                {
                                    anc.CustomProperties["TAGConfirmation"] = match.Groups["Conf"].Value;
                                }
                                if (match.Groups["PickUp"].Success)
                                {
                                    anc.CustomProperties["TAGStartAddress"] = match.Groups["PickUp"].Value;
                                }
                                if (match.Groups["PUTime"].Success)
                                {
                                    anc.StartDateTime = DateTimeConverter.ConvertHostFormat(anc.StartDateTime.ToString("ddMMM", EnglishCulture), match.Groups["PUTime"].Value, match.Groups["PUTime"].Value.Substring(4), true);
                                }
                                if (match.Groups["DropOff"].Success)
                                {
                                    anc.CustomProperties["TAGEndAddress"] = match.Groups["DropOff"].Value;
                                }
                            }
                        }

                        // Remarks are rewritten by index, because a foreach cannot assign to the
                        // element it is visiting. For example, "RMA12:MEET AT EXIT" becomes "MEET
                        // AT EXIT". These remarks are not added to the removal list, so they stay
                        // on the ancillary.
                        for (int i = 0; i < anc.AssociatedRemarks.Count; i++)//Remove all "RMA01:" type text from assc remark
                        {
                            anc.AssociatedRemarks[i] = Regex.Replace(anc.AssociatedRemarks[i], @"^RMA\d{1,2}:", string.Empty);
                        }
                        break;
                    #endregion

                    #region MIS
                    case "MIS":
                        // Info is greedy, so it runs to the last "**" in the data, and any text
                        // after that marker is ignored.
                        string misReg = @"MIS/(?<Vendor>[A-Z0-9\x20]*)/(?<Info>.*)\*\*";
                        foreach (Match match in Regex.Matches(anc.OrigData, misReg))
                        {
                            if (match.Groups["Vendor"].Success)
                            {
                                anc.CustomProperties["TAGVendorName"] = match.Groups["Vendor"].Value;
                            }
                            if (match.Groups["Info"].Success)
                            {
                                anc.CustomProperties["TAGFreeText"] = match.Groups["Info"].Value;
                            }
                        }
                        break;
                    #endregion

                    #region RES
                    case "RES":
                        // Same layout as CAB and MAS: a vendor, an optional start time, "**", and
                        // then an optional confirmation.
                        string carReg = @"RES/(?<Vendor>[A-Z0-9\x20]*)/(?<StartTime>\d{3,4})?\*\*(/CF-(?<ConfNum>.*))?";
                        foreach (Match match in Regex.Matches(anc.OrigData, carReg))
                        {
                            if (match.Groups["Vendor"].Success)
                            {
                                anc.CustomProperties["TAGVendorName"] = match.Groups["Vendor"].Value;
                            }
                            if (match.Groups["StartTime"].Success)
                            {
                                anc.StartDateTime = DateTimeConverter.ConvertLongHostFormat(anc.StartDateTime.ToString("yyyyMMdd"), match.Groups["StartTime"].Value);
                            }
                            if (match.Groups["ConfNum"].Success)
                            {
                                anc.CustomProperties["TAGConfirmation"] = match.Groups["ConfNum"].Value;
                            }
                        }
                        foreach (string ssrRem in anc.AssociatedRemarks)
                        {
                            // If several ADDRESS: remarks exist, the last one becomes the start
                            // address, and all of them are removed.
                            if (ssrRem.StartsWith("ADDRESS:"))
                            {
                                anc.CustomProperties["TAGStartAddress"] = ssrRem.Replace("ADDRESS:", "");
                                assRemarkUsed.Add(ssrRem);
                            }
                        }
                        break;
                    #endregion

                    #region ECI
                    case "ECI":
                        // Info is optional and greedy, so it stops at the last "**" that is
                        // followed by a confirmation or by the end of the data.
                        string eciReg = @"ECI/(?<Vendor>[A-Z0-9\x20]*)/(?<ECIInfo>.*)?\*\*(/CF-(?<ConfNum>.*))?";
                        foreach (Match match in Regex.Matches(anc.OrigData, eciReg))
                        {
                            if (match.Groups["Vendor"].Success)
                            {
                                anc.CustomProperties["TAGVendorName"] = match.Groups["Vendor"].Value;
                            }
                            if (match.Groups["ECIInfo"].Success)
                            {
                                anc.CustomProperties["TAGFreeText"] = match.Groups["ECIInfo"].Value;
                            }
                            if (match.Groups["ConfNum"].Success)
                            {
                                anc.CustomProperties["TAGConfirmation"] = match.Groups["ConfNum"].Value;
                            }
                        }
                        break;
                    #endregion

                    #region LCO
                    case "LCO":
                        // Same layout as ECI; only the type code at the start differs.
                        string lcoReg = @"LCO/(?<Vendor>[A-Z0-9\x20]*)/(?<LCOInfo>.*)?\*\*(/CF-(?<ConfNum>.*))?";
                        foreach (Match match in Regex.Matches(anc.OrigData, lcoReg))
                        {
                            if (match.Groups["Vendor"].Success)
                            {
                                anc.CustomProperties["TAGVendorName"] = match.Groups["Vendor"].Value;
                            }
                            if (match.Groups["LCOInfo"].Success)
                            {
                                anc.CustomProperties["TAGFreeText"] = match.Groups["LCOInfo"].Value;
                            }
                            if (match.Groups["ConfNum"].Success)
                            {
                                anc.CustomProperties["TAGConfirmation"] = match.Groups["ConfNum"].Value;
                            }
                        }
                        break;
                    #endregion

                    #region CAB
                    case "CAB":
                        string cabReg = @"CAB/(?<Vendor>[A-Z0-9\x20]*)/(?<StartTime>\d{3,4})?\*\*(/CF-(?<ConfNum>.*))?";
                        foreach (Match match in Regex.Matches(anc.OrigData, cabReg))
                        {
                            if (match.Groups["Vendor"].Success)
                            {
                                anc.CustomProperties["TAGVendorName"] = match.Groups["Vendor"].Value;
                            }
                            if (match.Groups["StartTime"].Success)
                            {
                                anc.StartDateTime = DateTimeConverter.ConvertLongHostFormat(anc.StartDateTime.ToString("yyyyMMdd"), match.Groups["StartTime"].Value);
                            }
                            if (match.Groups["ConfNum"].Success)
                            {
                                anc.CustomProperties["TAGConfirmation"] = match.Groups["ConfNum"].Value;
                            }
                        }

                        foreach (string ssrRem in anc.AssociatedRemarks)
                        {
                            // Only the exact labels "PICK UP:" and "DROP OFF:" are read here, and
                            // a later remark overwrites an earlier one instead of being appended
                            // as in LIM.
                            if (ssrRem.StartsWith("PICK UP:"))
                            {
                                anc.CustomProperties["TAGStartAddress"] = ssrRem.Replace("PICK UP:", "");
                                assRemarkUsed.Add(ssrRem);
                            }
                            if (ssrRem.StartsWith("DROP OFF:"))
                            {
                                anc.CustomProperties["TAGEndAddress"] = ssrRem.Replace("DROP OFF:", "");
                                assRemarkUsed.Add(ssrRem);
                            }
                        }
                        break;
                    #endregion

                    #region FER
                    case "FER":
                        // Uses the same date handling as LIM: the end date comes from the data, or
                        // the end time is placed on the start date.
                        string ferReg = @"FER/(?<Vendor>[A-Z0-9\x20]*)/(?<StartTime>\d{3,4})?/(?<EndDate>.{4,5})?/(?<EndTime>\d+)?\*\*(/CF-(?<ConfNum>.*))?";
                        foreach (Match match in Regex.Matches(anc.OrigData, ferReg))
                        {
                            if (match.Groups["Vendor"].Success)
                            {
                                anc.CustomProperties["TAGVendorName"] = match.Groups["Vendor"].Value;
                            }
                            if (match.Groups["StartTime"].Success)
                            {
                                anc.StartDateTime = DateTimeConverter.ConvertLongHostFormat(anc.StartDateTime.ToString("yyyyMMdd"), match.Groups["StartTime"].Value);
                            }
                            if (match.Groups["EndDate"].Success)
                            {
                                var endTm = match.Groups["EndTime"].Success ? match.Groups["EndTime"].Value : "";
                                anc.EndDateTime = DateTimeConverter.ConvertHostFormat(match.Groups["EndDate"].Value, endTm, true, false);
                            }
                            if (match.Groups["EndTime"].Success && !match.Groups["EndDate"].Success)
                            {
                                anc.EndDateTime = DateTimeConverter.ConvertLongHostFormat(anc.StartDateTime.ToString("yyyyMMdd"), match.Groups["EndTime"].Value);
                            }
                            if (match.Groups["ConfNum"].Success)
                            {
                                anc.CustomProperties["TAGConfirmation"] = match.Groups["ConfNum"].Value;
                            }
                        }

                        // The DEPART: and ARRIVE: texts become the start and end addresses, and
                        // the last remark of each kind wins.
                        foreach (string ssrRem in anc.AssociatedRemarks)
                        {
                            if (ssrRem.StartsWith("DEPART:"))
                            {
                                anc.CustomProperties["TAGStartAddress"] = ssrRem.Replace("DEPART:", "");
                                assRemarkUsed.Add(ssrRem);
                            }

                            if (ssrRem.StartsWith("ARRIVE:"))
                            {
                                anc.CustomProperties["TAGEndAddress"] = ssrRem.Replace("ARRIVE:", "");
                                assRemarkUsed.Add(ssrRem);
                            }
                        }

                        break;
                    #endregion

                    #region CRU
                    case "CRU":
                        // Same layout and date handling as FER, and the associated remarks may
                        // also carry a cabin.
                        string cruReg = @"CRU/(?<Vendor>[A-Z0-9\x20]*)/(?<StartTime>\d{3,4})?/(?<EndDate>.{4,5})?/(?<EndTime>\d+)?\*\*(/CF-(?<ConfNum>.*))?";
                        foreach (Match match in Regex.Matches(anc.OrigData, cruReg))
                        {
                            if (match.Groups["Vendor"].Success)
                            {
                                anc.CustomProperties["TAGVendorName"] = match.Groups["Vendor"].Value;
                            }
                            if (match.Groups["StartTime"].Success)
                            {
                                anc.StartDateTime = DateTimeConverter.ConvertLongHostFormat(anc.StartDateTime.ToString("yyyyMMdd"), match.Groups["StartTime"].Value);
                            }
                            if (match.Groups["EndDate"].Success)
                            {
                                var endTm = match.Groups["EndTime"].Success ? match.Groups["EndTime"].Value : "";
                                anc.EndDateTime = DateTimeConverter.ConvertHostFormat(match.Groups["EndDate"].Value, endTm, true, false);
                            }
                            if (match.Groups["EndTime"].Success && !match.Groups["EndDate"].Success)
                            {
                                anc.EndDateTime = DateTimeConverter.ConvertLongHostFormat(anc.StartDateTime.ToString("yyyyMMdd"), match.Groups["EndTime"].Value);
                            }
                            if (match.Groups["ConfNum"].Success)
                            {
                                anc.CustomProperties["TAGConfirmation"] = match.Groups["ConfNum"].Value;
                            }
                        }

                        foreach (string ssrRem in anc.AssociatedRemarks)
                        {
                            if (ssrRem.StartsWith("DEPART:"))
                            {
                                anc.CustomProperties["TAGStartAddress"] = ssrRem.Replace("DEPART:", "");
                                assRemarkUsed.Add(ssrRem);
                            }

                            if (ssrRem.StartsWith("ARRIVE:"))
                            {
                                anc.CustomProperties["TAGEndAddress"] = ssrRem.Replace("ARRIVE:", "");
                                assRemarkUsed.Add(ssrRem);
                            }

                            // The cabin text is stored as it is after its label is stripped.
                            if (ssrRem.StartsWith("CABIN:"))
                            {
                                anc.CustomProperties["TAGCabinType"] = ssrRem.Replace("CABIN:", "");
                                assRemarkUsed.Add(ssrRem);
                            }
                        }
                        break;
                    #endregion

                    #region MAS
                    case "MAS":
                        // Has the same shape as RES, with "MAS" as the type code.
                        string masReg = @"MAS/(?<Vendor>[A-Z0-9\x20]*)/(?<StartTime>\d{3,4})?\*\*(/CF-(?<ConfNum>.*))?";
                        foreach (Match match in Regex.Matches(anc.OrigData, masReg))
                        {
                            if (match.Groups["Vendor"].Success)
                            {
                                anc.CustomProperties["TAGVendorName"] = match.Groups["Vendor"].Value;
                            }
                            if (match.Groups["StartTime"].Success)
                            {
                                anc.StartDateTime = DateTimeConverter.ConvertLongHostFormat(anc.StartDateTime.ToString("yyyyMMdd"), match.Groups["StartTime"].Value);
                            }
                            if (match.Groups["ConfNum"].Success)
                            {
                                anc.CustomProperties["TAGConfirmation"] = match.Groups["ConfNum"].Value;
                            }
                        }

                        foreach (string ssrRem in anc.AssociatedRemarks)
                        {
                            // A greeter remark is read and then removed like the others, and the
                            // last one wins.
                            if (ssrRem.StartsWith("GREETER:"))
                            {
                                anc.CustomProperties["TAGGreeter"] = ssrRem.Replace("GREETER:", "");
                                assRemarkUsed.Add(ssrRem);
                            }
                        }
                        break;
                    #endregion

                    #region LEI
                    case "LEI":
                        // Same layout as MIS: a vendor and free text up to the last "**".
                        string leiReg = @"LEI/(?<Vendor>[A-Z0-9\x20]*)/(?<Info>.*)\*\*";
                        foreach (Match match in Regex.Matches(anc.OrigData, leiReg))
                        {
                            if (match.Groups["Vendor"].Success)
                            {
                                anc.CustomProperties["TAGVendorName"] = match.Groups["Vendor"].Value;
                            }
                            if (match.Groups["Info"].Success)
                            {
                                anc.CustomProperties["TAGFreeText"] = match.Groups["Info"].Value;
                            }
                        }
                        break;
                    #endregion

                    // Any other type code, including one changed by neither GROUNDSPAN rule, keeps
                    // TAGAncilType and the empty defaults only.
                    default:
                        //do nothing
                        break;

                }

                // Runs after the switch, so the foreach loops inside the cases never modify the
                // remarks they enumerate. Remove deletes one matching entry per call, so a remark
                // that appears twice in the list and is read twice is removed twice.
                foreach (string remToRem in assRemarkUsed)
                {
                    anc.AssociatedRemarks.Remove(remToRem);
                }

            }

        }
    }
}
