/*
 * Reads car rental segments from the cached booking XML in GDSCache.GDSPNR and maps them onto
 * CarBasic or Car models. GetCarsBasic and GetCars select itineraryInfo entries whose segment name
 * is CCR and share the header parsing in GetBasicCarInfo; GetPassiveCars selects CU entries and
 * parses their free text with a configured regex instead. GetCars then layers addresses, location
 * codes, tariffs, charges, billing, remarks and vehicle data from typicalCarData onto each car.
 * When a delivery or collection address is missing it calls AddContactDetails, which sends another
 * structured entry through GDSConnector. AddCarServiceInformation may then send a cryptic entry.
 * Both overwrite the shared GDSCache last-response slots, so each response is read right after its
 * own send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Helpers;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Resources;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.Helpers;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.Segments
{
    /// <summary>
    /// Holds no state of its own: every call reads GDSCache and may send host entries through
    /// GDSConnector, so results depend on whatever booking is currently cached.
    /// </summary>
    public class CarTransactions : ICarTransactions
    {
        /// <summary>
        /// Returns only the header fields built by GetBasicCarInfo and sends no entries, so it is
        /// cheaper than GetCars. Segments come back in document order, and the list is empty when
        /// the booking has no CCR segment.
        /// </summary>
        public List<CarBasic> GetCarsBasic()
        {
            var retList = new List<CarBasic>();
            // Each itineraryInfo must have elementManagementItinerary/segmentName, because the
            // filter reads them without null checks.
            foreach (var ii in GDSCache.GDSPNR.Descendants("originDestinationDetails")
                .Descendants("itineraryInfo")
                .Where(ii => ii.Element("elementManagementItinerary").Element("segmentName").Value == "CCR"))
            {
                retList.Add(GetBasicCarInfo<CarBasic>(ii));
            }

            return retList;
        }

        /// <summary>
        /// Builds one fully populated Car per CCR segment. Per car, the steps run in this order:
        /// header fields, delivery/collection addresses, location codes, fallback address and phone
        /// lookups, then tariffs, charges, billing, remarks, vehicle data and customer references,
        /// and last the service-information entry.
        /// </summary>
        public List<Car> GetCars()
        {
            var retList = new List<Car>();
            foreach (var ii in GDSCache.GDSPNR.Descendants("originDestinationDetails")
                .Descendants("itineraryInfo")
                .Where(ii => ii.Element("elementManagementItinerary").Element("segmentName").Value == "CCR"))
            {
                // GetBasicCarInfo supplies dates, points, vendor, status and confirmation number;
                // every step below adds to or overwrites this same object.
                Car newCar = GetBasicCarInfo<Car>(ii);

                // typicalCarData is dereferenced without a null check from here on, so every CCR
                // segment is expected to contain it.
                XElement typicalCarData = ii.Element("typicalCarData");

                // The two flags record whether an address came from a deliveryAndCollection block.
                // They decide whether the fallback lookups run, and they are passed to
                // AddContactDetails so it leaves those addresses alone.
                bool isDeliveryDataFound = false;
                bool collectionDataFound = false;
                var deliveryCollectionElements = typicalCarData.Elements("deliveryAndCollection");
                // Elements returns an empty sequence rather than null when there are no such
                // children; in that case both FirstOrDefault lookups below yield null and the
                // flags stay false.
                if (deliveryCollectionElements != null)
                {
                    // If a record has no addressUsageDetails, the ?. chain yields null and the
                    // comparison fails, so that record is skipped. Only the first record with
                    // purpose DEL is used.
                    var dataRecordDelivery = deliveryCollectionElements.FirstOrDefault(dcd =>
                        dcd.Element("addressDeliveryCollection").Element("addressUsageDetails")?.Element("purpose")
                            .Value == "DEL");
                    if (dataRecordDelivery != null)
                    {
                        // The delivery address becomes the pick-up details. The helper labels it
                        // "PickUp", and the next line relabels its Type as "Delivery".
                        newCar.PickUpLocationDetails = DecipherAddressDetailsFromRateInfoOrDelCol(
                            dataRecordDelivery, "PickUp");
                        newCar.PickUpLocationDetails.LocationAddress.Type = "Delivery";
                        isDeliveryDataFound = true;
                    }

                    var dataRecordCollection = deliveryCollectionElements.FirstOrDefault(dcd =>
                        dcd.Element("addressDeliveryCollection").Element("addressUsageDetails")?.Element("purpose")
                            .Value == "COL");
                    if (dataRecordCollection != null)
                    {
                        // Mirrors the delivery case: the first COL record becomes the drop-off
                        // details, relabelled "Collection".
                        newCar.DropOffLocationDetails = DecipherAddressDetailsFromRateInfoOrDelCol(
                            dataRecordCollection, "DropOff");
                        newCar.DropOffLocationDetails.LocationAddress.Type = "Collection";
                        collectionDataFound = true;
                    }
                }

                // ExtractLocationCode is called with 176 for the pick-up side and DOL for the
                // drop-off side. An empty result leaves the existing code property untouched.
                var pickUpCode = ExtractLocationCode("176", typicalCarData);
                if (!string.IsNullOrEmpty(pickUpCode))
                {
                    newCar.PickUpLocationCode = pickUpCode;
                }
                var dropOffCode = ExtractLocationCode("DOL", typicalCarData);
                if (!string.IsNullOrEmpty(dropOffCode))
                {
                    newCar.DropOffLocationCode = dropOffCode;
                }

                // The fallback runs when at least one side lacks a delivery/collection address.
                // Each side is guarded by its own flag, so an address found above is not replaced
                // within this block.
                if (!isDeliveryDataFound || !collectionDataFound)
                {
                    if (!isDeliveryDataFound)
                    {
                        // The pick-up text is the name of a CPY locationDescription under a 176
                        // locationInfo. DecipherAddressDetails tries three layouts in turn: the
                        // A1-/CI-/CO-/ZP-/PH- layout, then code*address, then a plain split on
                        // '-'.
                        var pickupLocationText = typicalCarData.Elements("locationInfo")
                            .Where(ld => ld.Element("locationType").Value == "176").Descendants("locationDescription")
                            .Where(ld => ld.Element("code").Value == "CPY");
                        if (pickupLocationText.Any())
                        {
                            newCar.PickUpLocationDetails =
                                DecipherAddressDetails(pickupLocationText.First().Element("name").Value, "PickUp");
                        }

                        // Phone and fax come from a separate
                        // rulesPoliciesGroup/pickupDropoffLocation entry whose nested locationType
                        // is 176. They are written onto whatever PickUpLocationDetails holds at
                        // this point.
                        var rpCarPickUpLocation = typicalCarData.Descendants("rulesPoliciesGroup")
                            .Descendants("pickupDropoffLocation")
                            .Where(loc => loc.Element("locationInfo").Element("locationType").Value == "176");
                        if (rpCarPickUpLocation.Any())
                        {
                            // The LINQ to XML Elements extension gathers phone children across all
                            // matching locations. Only the first PHO entry and the first FAX entry
                            // are used.
                            var pickUpPhone = rpCarPickUpLocation.Elements("phone")
                                .Where(ph => ph.Element("phoneOrEmailType").Value == "PHO");
                            if (pickUpPhone.Any())
                            {
                                // ReadTelephoneNumber returns the telephone number, or the
                                // emailAddress value when no number element exists.
                                newCar.PickUpLocationDetails.LocationPhone =
                                    ReadTelephoneNumber(pickUpPhone.First());
                            }

                            var pickUpFax = rpCarPickUpLocation.Elements("phone")
                                .Where(ph => ph.Element("phoneOrEmailType").Value == "FAX");
                            if (pickUpFax.Any())
                            {
                                newCar.PickUpLocationDetails.LocationFax =
                                    ReadTelephoneNumber(pickUpFax.First());
                            }
                        }
                    }

                    // Mirrors the pick-up fallback for the drop-off side, using locationType DOL
                    // for both the CPY text and the rules-policies phone and fax.
                    if (!collectionDataFound)
                    {
                        var dropoffLocationText = typicalCarData.Descendants("locationInfo")
                            .Where(ld => ld.Element("locationType").Value == "DOL").Descendants("locationDescription")
                            .Where(ld => ld.Element("code").Value == "CPY");
                        if (dropoffLocationText.Any())
                        {
                            newCar.DropOffLocationDetails =
                                DecipherAddressDetails(dropoffLocationText.First().Element("name").Value, "DropOff");
                        }

                        var rpCarDropOffLocation = typicalCarData.Descendants("rulesPoliciesGroup")
                            .Descendants("pickupDropoffLocation")
                            .Where(loc => loc.Element("locationInfo").Element("locationType").Value == "DOL");
                        if (rpCarDropOffLocation.Any())
                        {
                            var dropOffPhone = rpCarDropOffLocation.Elements("phone")
                                .Where(ph => ph.Element("phoneOrEmailType").Value == "PHO");
                            if (dropOffPhone.Any())
                            {
                                newCar.DropOffLocationDetails.LocationPhone =
                                    ReadTelephoneNumber(dropOffPhone.First());
                            }

                            var dropOffFax = rpCarDropOffLocation.Elements("phone")
                                .Where(ph => ph.Element("phoneOrEmailType").Value == "FAX");
                            if (dropOffFax.Any())
                            {
                                newCar.DropOffLocationDetails.LocationFax =
                                    ReadTelephoneNumber(dropOffFax.First());
                            }
                        }
                    }

                    // Called only inside this branch, that is, when at least one side has no
                    // delivery/collection address. The flags tell it which sides it may fill.
                    AddContactDetails(newCar, isDeliveryDataFound, collectionDataFound);
                }

                // bookingSource/originatorDetails/originatorId is read without null checks, so a
                // CCR segment must carry it.
                newCar.BookingSource = typicalCarData.Element("bookingSource").Element("originatorDetails")
                    .Element("originatorId").Value;

                newCar.CarType = new CarType() { Code = ii.Element("travelProduct").Element("productDetails").Element("identification").Value };

                // Each rateInfo takes its currency from its first direct tariffInfo child and
                // applies it to every tariff and charge amount inside it. A missing currency
                // becomes an empty string. When several rateInfo blocks exist, later ones
                // overwrite the properties set by earlier ones.
                foreach (XElement rateInfo in typicalCarData.Descendants("rateInfo"))
                {
                    var tariffCurrency = rateInfo.Element("tariffInfo")?.Element("currency")?.Value ?? string.Empty;

                    foreach (XElement tariffInfo in rateInfo.Descendants("tariffInfo"))
                    {
                        string amtType = tariffInfo.Element("amountType").Value;

                        // amountType selects the target property: 904 sets ApproximateTotal, RG
                        // sets Rate plus RateDuration from ratePlanIndicator, DC sets
                        // DropOffCharge, and VV sets VoucherValue as a raw string. Other types are
                        // ignored.
                        switch (amtType)
                        {
                            case "904":
                                newCar.ApproximateTotal = new Money { AmountAsString = tariffInfo.Element("amount")?.Value, Currency = tariffCurrency };
                                break;
                            case "RG":
                                newCar.Rate = new Money { AmountAsString = tariffInfo.Element("amount")?.Value, Currency = tariffCurrency };
                                newCar.RateDuration = tariffInfo.Element("ratePlanIndicator")?.Value;
                                break;
                            case "DC":
                                newCar.DropOffCharge = new Money
                                {
                                    AmountAsString = tariffInfo.Element("amount")?.Value,
                                    Currency = tariffCurrency
                                };
                                break;
                            case "VV":
                                // This VoucherValue is replaced later if a voucherPrintAck element
                                // exists.
                                newCar.VoucherValue = tariffInfo.Element("amount")?.Value;
                                break;
                        }
                    }

                    foreach (XElement chargeDetails in rateInfo.Descendants("chargeDetails"))
                    {
                        string chargeDetailsType = chargeDetails.Element("type").Value;

                        // Charge types 31 and 32 both write AdditionalMileageRateAmount, and 33
                        // and 34 both write MileageAllowance (taken from the description, not an
                        // amount). When more than one appears, the last in document order wins.
                        switch (chargeDetailsType)
                        {
                            case "8":
                                newCar.AdditionalDayRateAmount = new Money()
                                {
                                    AmountAsString = chargeDetails.Element("amount")?.Value,
                                    Currency = tariffCurrency
                                };
                                break;
                            case "31":
                            case "32":
                                newCar.AdditionalMileageRateAmount = new Money()
                                {
                                    AmountAsString = chargeDetails.Element("amount")?.Value,
                                    Currency = tariffCurrency
                                };
                                break;
                            case "33":
                            case "34":
                                newCar.MileageAllowance = chargeDetails.Element("description")?.Value;
                                break;
                            case "RG":
                                // An RG charge stores its comment text as the rate guarantee code;
                                // this differs from the RG tariff handled above.
                                newCar.RateGuaranteeCode = chargeDetails.Element("comment")?.Value;
                                break;
                        }
                    }
                }

                // RateCode and RateCategoryCode both take the fareType of the first fareCategories
                // element found.
                var fareCats = typicalCarData.Descendants("rateCodeGroup").Descendants("rateCodeInfo").Descendants("fareCategories");
                if (fareCats.Any())
                {
                    newCar.RateCode = fareCats.First().Element("fareType").Value;
                    newCar.RateCategoryCode = fareCats.First().Element("fareType").Value;
                }

                var voucherNumber = typicalCarData.Descendants("electronicVoucherNumber");
                if (voucherNumber.Any())
                {
                    // Only the first electronicVoucherNumber is read, and its
                    // documentDetails/number must exist.
                    newCar.VoucherNumber = voucherNumber.First().Element("documentDetails").Element("number").Value;
                }

                var voucherValue = typicalCarData.Descendants("voucherPrintAck");
                if (voucherValue.Any())
                {
                    // A voucherPrintAck reference value overrides any VV tariff amount stored
                    // earlier.
                    newCar.VoucherValue = voucherValue.First().Element("referenceDetails").Element("value").Value;
                }



                // Billing qualifier 901 sets BillingNumber, 902 sets BillingReference and 903 sets
                // AgencyAccountingReference. Repeated qualifiers overwrite earlier values, and
                // other qualifiers are ignored.
                foreach (XElement billingCode in typicalCarData.Descendants("billingData").Descendants("billingInfo"))
                {
                    string dataCode = billingCode.Element("billingQualifier").Value;
                    string dataValue = billingCode.Element("billingDetails").Value;

                    switch (dataCode)
                    {
                        case "901":
                            newCar.BillingNumber = dataValue;
                            break;
                        case "902":
                            newCar.BillingReference = dataValue;
                            break;
                        case "903":
                            newCar.AgencyAccountingReference = dataValue;
                            break;
                    }
                }

                // Only agreementDetails with code TK set Tracking; if several exist, the last one
                // wins.
                foreach (XElement trackingOptions in typicalCarData.Descendants("trackingOpt").Descendants("agreementDetails"))
                {
                    if (trackingOptions.Element("code").Value == "TK")
                    {
                        newCar.Tracking = trackingOptions.Element("description").Value;
                    }
                }

                foreach (XElement remarkDetails in typicalCarData.Descendants("supleInfo").Descendants("remarkDetails"))
                {
                    // Each remarkDetails must have both type and freetext, because both are read
                    // before the switch.
                    string remarkType = remarkDetails.Element("type").Value;
                    string freeText = remarkDetails.Element("freetext").Value;

                    switch (remarkType)
                    {
                        case "ARR":
                            // The pattern is two word characters, 1–4 digits, a dash, then 3–4
                            // digits. For example, "XY123-0945" gives Vendor "XY" and FltNum
                            // "123". The match is not anchored, so it can be found inside longer
                            // free text.
                            var stcArrMatch =
                                Regex.Match(freeText, @"(?<Vendor>\w{2})(?<FltNum>\d{1,4})\-(?<ArrTime>\d{3,4})");
                            if (stcArrMatch.Success)
                            {
                                newCar.PickUpAssocFlightNumber = stcArrMatch.Groups["FltNum"].Value;
                                newCar.PickUpAssocFlightVendor = new Vendor()
                                {
                                    Code = stcArrMatch.Groups["Vendor"].Value
                                };
                            }

                            break;
                        // CMK, CNM and CFTI remarks all set DriverName from the full free text, so
                        // the last one in document order wins.
                        case "CMK":
                        case "CNM":
                        case "CFTI":
                            newCar.DriverName = freeText;
                            break;
                        case "CSI":
                            newCar.SpecialInformation = freeText;
                            break;
                        case "HBGV":

                            break;
                        case "HRTT":

                            break;
                        case "HSAV":

                            break;
                        case "HW":

                            break;
                    }
                }

                XElement vehicleInfo = typicalCarData.Element("vehicleInformation");
                if (vehicleInfo != null)
                {
                    // A missing carModel yields an empty string rather than null.
                    newCar.CarTypeExample = vehicleInfo.Element("carModel") != null
                        ? vehicleInfo.Element("carModel").Value
                        : string.Empty;

                    // Each vehSpecialEquipment value is translated by
                    // DataTypeConverter.DecipherVehicleSpecialEquipment and joined with ", ". A
                    // vehicleInformation element with no equipment sets SpecialEquipment to an
                    // empty string.
                    List<string> specEquip = new List<string>();
                    foreach (var specialEquipment in vehicleInfo.Descendants("vehSpecialEquipment"))
                    {
                        specEquip.Add(DataTypeConverter.DecipherVehicleSpecialEquipment(specialEquipment.Value));
                    }

                    newCar.SpecialEquipment = string.Join(", ", specEquip.ToArray());
                }

                foreach (XElement customerInfo in typicalCarData.Descendants("customerInfo").Descendants("customerReferences"))
                {
                    // Reference qualifier 1 sets CustomerID and CD sets CorporateID. Both read
                    // referenceNumber, and other qualifiers are ignored.
                    switch (customerInfo.Element("referenceQualifier").Value)
                    {
                        case "1":
                            newCar.CustomerID = customerInfo.Element("referenceNumber").Value;
                            break;
                        case "CD":
                            newCar.CorporateID = customerInfo.Element("referenceNumber").Value;
                            break;
                    }
                }

                var element = typicalCarData.Element("fFlyerNbr");
                if (element != null)
                {
                    // Formats the value as company-membership. For example, company "AB" and
                    // number "12345" give "AB-12345". Both child elements must exist once
                    // fFlyerNbr is present.
                    newCar.FrequentTraveller = string.Format("{0}-{1}", element.Element("airlineFrequentTraveler").Element("company").Value, element.Element("airlineFrequentTraveler").Element("membershipNumber").Value);
                }

                // Runs last because it may send a cryptic entry, which overwrites
                // GDSCache.LastCrypticResponse, and it appends to AdditionalInfo and CoverageText.
                AddCarServiceInformation(newCar);

                retList.Add(newCar);
            }

            return retList;
        }

        /// <summary>
        /// Fills pick-up and drop-off details that the booking itself did not provide as
        /// delivery/collection addresses. In web-services mode the work is done by
        /// AddContactDetails_WS. Otherwise it requests rate information for this segment and reads
        /// the first rateDetails in the response.
        /// </summary>
        private void AddContactDetails(Car car, bool deliveryDataFound, bool collectionDataFound)
        {
            if (GDSConnector.WebServicesModeOn)
            {
                AddContactDetails_WS(car, deliveryDataFound, collectionDataFound);
                return;
            }

            // Finds the segment reference whose value equals the car's OrigSegmentAssociation
            // string, and uses that entry's Key to format the rate-info query.
            string segNum = PaxSegReference.SegReference
                .FirstOrDefault(x => x.Value == car.OrigSegmentAssociation.ToString()).Key;
            GDSConnector.SendStructuredEntry(string.Format(JSONQueriesStandard.CarRateInfoFromSegment, segNum));
            // Only the first rateDetails element is used. If none is returned, both details are
            // left as they were.
            var pnrRateDetails = GDSCache.LastStructuredResponse.RawResponse.Descendants("rateDetails").FirstOrDefault();
            if (pnrRateDetails != null)
            {
                // When no delivery address was found, this step replaces whatever pick-up details
                // the CPY fallback set. If no 176 entry exists, pudoLocation is null and the
                // helper returns an empty CarLocationDetails.
                var pudoLocation = pnrRateDetails.Elements("pickupDropoffLocation").Where(l =>
                        l.Element("locationCode")
                            ?.Element("locationType")
                            ?.Value ==
                        "176")
                    .FirstOrDefault();
                if (!deliveryDataFound)
                {
                    car.PickUpLocationDetails = DecipherAddressDetailsFromRateInfoOrDelCol(pudoLocation, "PickUp");
                }

                if (!collectionDataFound)
                {

                    // Drop-off uses the DOL entry when one exists. Otherwise it reuses the pick-up
                    // entry, so a rental returned where it started gets the pick-up address typed
                    // as "DropOff".
                    var dodLocation = pnrRateDetails.Elements("pickupDropoffLocation").Where(l =>
                            l.Element("locationCode")
                                ?.Element("locationType")
                                ?.Value ==
                            "DOL")
                        .FirstOrDefault();
                    if (dodLocation != null)
                    {
                        car.DropOffLocationDetails = DecipherAddressDetailsFromRateInfoOrDelCol(dodLocation, "DropOff");
                    }
                    else
                    {
                        car.DropOffLocationDetails = DecipherAddressDetailsFromRateInfoOrDelCol(pudoLocation, "DropOff");
                    }
                }
            }
        }

        /// <summary>
        /// Looks up addresses through the CarLocation structured query, which is formatted with the
        /// vendor code, "26" and a location code. The result is matched to a locationAddress entry
        /// by the car's pick-up or drop-off location code, so it returns at once when neither code
        /// is known.
        /// </summary>
        private void AddContactDetails_WS(Car car, bool deliveryDataFound, bool collectionDataFound)
        {
            if (string.IsNullOrEmpty(car.PickUpLocationCode) && string.IsNullOrEmpty(car.DropOffLocationCode))
            {
                return;
            }

            if (!deliveryDataFound)
            {
                // The pick-up query is keyed on StartPointIATA.CityCode, and its response stays in
                // GDSCache.LastStructuredResponse for the drop-off step below.
                GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.CarLocation, car.Vendor.Code, "26",
                    car.StartPointIATA.CityCode));
                var addressRecord = GDSCache.LastStructuredResponse.RawResponse.Descendants("carLocationListDetails")
                    .Descendants("locationAddress").Where(la =>
                        la.Element("locationInformation").Element("locationCode").Value == car.PickUpLocationCode);
                if (addressRecord.Any())
                {
                    // Existing address lines are cleared and rebuilt in a fixed order: street
                    // address first, then city name and postal code when present.
                    car.PickUpLocationDetails.LocationAddress.AddressData.Clear();
                    car.PickUpLocationDetails.LocationAddress.AddressData.Add(addressRecord.First()
                        .Element("addressInfo").Element("address").Value);
                    if (addressRecord.Descendants("cityName").Any())
                    {
                        car.PickUpLocationDetails.LocationAddress.AddressData.Add(addressRecord.First()
                            .Element("cityName").Value);
                    }

                    if (addressRecord.Descendants("postalCode").Any())
                    {
                        car.PickUpLocationDetails.LocationAddress.AddressData.Add(addressRecord.First()
                            .Element("postalCode").Value);
                    }
                }
            }

            if (!string.IsNullOrEmpty(car.DropOffLocationCode) && !collectionDataFound)
            {
                // When both codes are equal and the pick-up address was just fetched, the pick-up
                // Address is assigned to drop-off and the method returns without another query.
                if (car.PickUpLocationCode == car.DropOffLocationCode && !deliveryDataFound)
                {
                    //already have the data from GDS
                    car.DropOffLocationDetails.LocationAddress = car.PickUpLocationDetails.LocationAddress;
                    return;
                }

                // A new query is sent only when the end point code differs from the start point
                // code. Otherwise the drop-off code is searched in the response already cached,
                // which is the pick-up query's response when that query ran.
                if (car.StartPointIATA.Code != car.EndPointIATA.Code)
                {
                    GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.CarLocation, car.Vendor.Code,
                        "26", car.EndPointIATA.Code));
                }

                var addressRecord = GDSCache.LastStructuredResponse.RawResponse.Descendants("carLocationListDetails")
                    .Descendants("locationAddress").Where(la =>
                        la.Element("locationInformation").Element("locationCode").Value == car.DropOffLocationCode);
                if (addressRecord.Any())
                {
                    car.DropOffLocationDetails.LocationAddress.AddressData.Clear();
                    car.DropOffLocationDetails.LocationAddress.AddressData.Add(addressRecord.First()
                        .Element("addressInfo").Element("address").Value);
                    if (addressRecord.Descendants("cityName").Any())
                    {
                        car.DropOffLocationDetails.LocationAddress.AddressData.Add(addressRecord.First()
                            .Element("cityName").Value);
                    }

                    if (addressRecord.Descendants("postalCode").Any())
                    {
                        car.DropOffLocationDetails.LocationAddress.AddressData.Add(addressRecord.First()
                            .Element("postalCode").Value);
                    }
                }
            }
        }

        /// <summary>
        /// Adds service text only for cars whose Source is "GDS" and only outside web-services
        /// mode. The entry is RTSVCC followed by the segment number, so OrigNumber 5 sends
        /// "RTSVCC5". The whole raw reply is stored as an "INFO" AdditionalInfo entry.
        /// </summary>
        private void AddCarServiceInformation(Car car)
        {
            if (car.Source != "GDS")
            {
                return;
            }

            if (GDSConnector.WebServicesModeOn)
            {
                return;
            }

            GDSConnector.SendCrypticEntry($"RTSVCC{car.OrigNumber}", true, true);
            car.AdditionalInfo.Add(new AdditionalInfo { Id = "INFO", Data = GDSCache.LastCrypticResponse.RawResponse });

            // The coverage pattern comes from ZENMETRAConfigHelper.RegExFromSOA. Singleline lets
            // '.' cross line breaks so one match can span several lines of the reply.
            var coverageMatch = Regex.Match(GDSCache.LastCrypticResponse.RawResponse,
                ZENMETRAConfigHelper.RegExFromSOA("Amadeus_CarRTSVCC_COVSection"), RegexOptions.Singleline);
            if (coverageMatch.Success)
            {
                // Lines are split on Environment.NewLine with empty lines dropped. Lines starting
                // with "MORE", ")>" or ">--- " are skipped, and the rest are appended to
                // CoverageText in order.
                foreach (string line in coverageMatch.Value.Split(
                    new[] { Environment.NewLine },
                    StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!line.StartsWith("MORE") && !line.StartsWith(")>") && !line.StartsWith(">--- "))
                        car.CoverageText.Add(line);
                }
            }
        }

        /// <summary>
        /// Builds one Car per CU segment directly from travelProduct, without typicalCarData.
        /// OrigData keeps the segment's long free text for AddPassiveCarOptions to parse. Dates are
        /// parsed with the ddMMyy format, and times are added later from the options.
        /// </summary>
        public List<Car> GetPassiveCars()
        {
            var retList = new List<Car>();
            foreach (var ii in GDSCache.GDSPNR.Descendants("originDestinationDetails")
                .Descendants("itineraryInfo")
                .Where(ii => ii.Element("elementManagementItinerary").Element("segmentName").Value == "CU"))
            {
                XElement travelProduct = ii.Element("travelProduct");
                Car newCar = new Car
                {
                    OrigData = ii.Element("itineraryFreetext").Element("longFreetext").Value,
                    OrigNumber = Convert.ToInt32(ii.Element("elementManagementItinerary").Element("lineNumber").Value),
                    OrigSegmentAssociation =
                        new StarString(GDSCache.AssociationsAndCharacter,
                            ii.Element("elementManagementItinerary").Element("lineNumber").Value),
                    StartDateTime = DateTimeConverter
                        .ConvertSpecificFormat(travelProduct.Element("product").Element("depDate").Value,
                            "ddMMyy"),
                    StartPoint = travelProduct.Element("boardpointDetail").Element("cityCode").Value,
                    Status = new Status()
                        { Code = ii.Element("relatedProduct").Element("status").Value },
                    Vendor = new Vendor
                    {
                        Code = travelProduct.Element("companyDetail").Element("identification").Value,
                        Type = Vendor.VendorType.Car
                    },
                    IsPassive = true,
                    CarType = new CarType
                        { Code = travelProduct.Element("productDetails").Element("identification").Value },
                    EndDateTime = DateTimeConverter
                        .ConvertSpecificFormat(travelProduct.Element("product").Element("arrDate").Value,
                            "ddMMyy"),
                    NumberOfCars = (Convert.ToInt32(ii.Element("relatedProduct").Element("quantity").Value))
                };

                // IsPast is fixed here, before AddPassiveCarOptions adds any return time to
                // EndDateTime.
                newCar.IsPast = DateTime.Now > newCar.EndDateTime;

                AddPassiveCarOptions(newCar);

                retList.Add(newCar);
            }

            return retList;
        }

        /// <summary>
        /// Applies every match of the configured passive-options pattern to the car. A named group
        /// that did not take part in a match, or is absent from the pattern, has Success false and
        /// is skipped. Later matches overwrite values set by earlier ones.
        /// </summary>
        private void AddPassiveCarOptions(Car newCar)
        {
            foreach (Match optionMatch in Regex.Matches(newCar.OrigData,
                         ZENMETRAConfigHelper.RegExFromSOA("Amadeus_CarPassiveOptions")))
            {
                if (optionMatch.Groups["BillingNumber"].Success)
                {
                    newCar.BillingNumber = optionMatch.Groups["BillingNumber"].Value;
                }

                if (optionMatch.Groups["BillingReference"].Success)
                {
                    newCar.BillingReference = optionMatch.Groups["BillingReference"].Value;
                }

                if (optionMatch.Groups["BookingAgent"].Success)
                {
                    newCar.BookingAgent = optionMatch.Groups["BookingAgent"].Value;
                }

                if (optionMatch.Groups["BookingSource"].Success)
                {
                    newCar.BookingSource = optionMatch.Groups["BookingSource"].Value;
                }

                if (optionMatch.Groups["CollectionAddress"].Success)
                {
                    // A CollectionAddress group fills PickUpLocationDetails typed "Collection",
                    // and a DeliveryAddress group fills DropOffLocationDetails typed "Delivery".
                    // Both go through DecipherAddressDetails.
                    newCar.PickUpLocationDetails =
                        DecipherAddressDetails(optionMatch.Groups["CollectionAddress"].Value, "Collection");
                }

                if (optionMatch.Groups["ConfirmationNumber"].Success)
                {
                    newCar.ConfirmationNumber = optionMatch.Groups["ConfirmationNumber"].Value;
                }

                if (optionMatch.Groups["CorporateID"].Success)
                {
                    newCar.CorporateID = optionMatch.Groups["CorporateID"].Value;
                }

                if (optionMatch.Groups["CustomerID"].Success)
                {
                    newCar.CustomerID = optionMatch.Groups["CustomerID"].Value;
                }

                if (optionMatch.Groups["DeliveryAddress"].Success)
                {
                    newCar.DropOffLocationDetails =
                        DecipherAddressDetails(optionMatch.Groups["DeliveryAddress"].Value, "Delivery");
                }

                if (optionMatch.Groups["Email"].Success)
                {
                    newCar.Email = optionMatch.Groups["Email"].Value;
                }

                if (optionMatch.Groups["EstimatedDistance"].Success)
                {
                    newCar.EstimatedDistance = optionMatch.Groups["EstimatedDistance"].Value;
                }

                if (optionMatch.Groups["SpecialInformation"].Success)
                {
                    newCar.SpecialInformation = optionMatch.Groups["SpecialInformation"].Value;
                }

                if (optionMatch.Groups["FormOfPayment"].Success)
                {
                    newCar.FormOfPaymentType = optionMatch.Groups["FOP"].Value;
                }

                if (optionMatch.Groups["FrequentTraveller"].Success)
                {
                    newCar.FrequentTraveller = optionMatch.Groups["FrequentTraveller"].Value;
                }

                if (optionMatch.Groups["Guarantee"].Success)
                {
                    newCar.Guarantee = optionMatch.Groups["Guarantee"].Value;
                }

                if (optionMatch.Groups["InclusiveTour"].Success)
                {
                    newCar.InclusiveTour = optionMatch.Groups["InclusiveTour"].Value;
                }

                if (optionMatch.Groups["Class"].Success)
                {
                    newCar.PickUpAssocFlightClass = optionMatch.Groups["Class"].Value;
                }

                if (optionMatch.Groups["FltNum"].Success)
                {
                    newCar.PickUpAssocFlightNumber = optionMatch.Groups["FltNum"].Value;
                }

                if (optionMatch.Groups["Airline"].Success)
                {
                    newCar.PickUpAssocFlightVendor = new Vendor() { Code = optionMatch.Groups["Airline"].Value };
                }

                if (optionMatch.Groups["PickUpLocation"].Success)
                {
                    newCar.PickUpLocationCode = optionMatch.Groups["PickUpLocation"].Value;
                }

                if (optionMatch.Groups["FormOfPayment"].Success)
                {
                    // Rate is built from the Amount and Currency groups of the same match.
                    // RateQuote below reads those same two groups.
                    newCar.Rate = new Money
                    {
                        AmountAsString = optionMatch.Groups["Amount"].Value,
                        Currency = optionMatch.Groups["Currency"].Value
                    };
                }

                if (optionMatch.Groups["RateCategory"].Success)
                {
                    newCar.RateCategoryCode = optionMatch.Groups["RateCategory"].Value;
                }

                if (optionMatch.Groups["RateCode"].Success)
                {
                    newCar.RateCode = optionMatch.Groups["RateCode"].Value;
                }

                if (optionMatch.Groups["RateQuote"].Success)
                {
                    newCar.RateQuoted = new Money
                    {
                        AmountAsString = optionMatch.Groups["Amount"].Value,
                        Currency = optionMatch.Groups["Currency"].Value
                    };
                }

                if (optionMatch.Groups["SpecialEquipment"].Success)
                {
                    newCar.SpecialEquipment = optionMatch.Groups["SpecialEquipment"].Value;
                }

                if (optionMatch.Groups["Tracking"].Success)
                {
                    newCar.Tracking = optionMatch.Groups["Tracking"].Value;
                }

                if (optionMatch.Groups["VoucherValue"].Success)
                {
                    newCar.VoucherValue = optionMatch.Groups["VoucherValue"].Value;
                }

                // ArriveTime is used only when it is exactly four characters long. The converted
                // time's Hour and Minute are added to the date-only StartDateTime.
                if (optionMatch.Groups["ArriveTime"].Success && optionMatch.Groups["ArriveTime"].Value.Length == 4)
                {
                    var arrTime = DateTimeConverter.ConvertTimeOnly(optionMatch.Groups["ArriveTime"].Value);
                    newCar.StartDateTime = newCar.StartDateTime.AddHours(arrTime.Hour).AddMinutes(arrTime.Minute);
                }

                // can have two arrival times
                if (optionMatch.Groups["ArrivalTime"].Success)
                {
                    // ArrivalTime has no length check. If both ArriveTime and ArrivalTime succeed
                    // in one match, both offsets are added to StartDateTime.
                    var arrTime = DateTimeConverter.ConvertTimeOnly(optionMatch.Groups["ArrivalTime"].Value);
                    newCar.StartDateTime = newCar.StartDateTime.AddHours(arrTime.Hour).AddMinutes(arrTime.Minute);

                }

                if (optionMatch.Groups["ReturnTime"].Success)
                {
                    var returnTime = DateTimeConverter.ConvertTimeOnly(optionMatch.Groups["ReturnTime"].Value);
                    // The return time is added the same way to EndDateTime.
                    newCar.EndDateTime = newCar.EndDateTime.AddHours(returnTime.Hour).AddMinutes(returnTime.Minute);
                }
            }
        }

        /// <summary>
        /// Shared header parsing for CarBasic and Car. The new() constraint lets both be built by
        /// the same code. The pick-up point falls back to the boardpoint city code, and the
        /// drop-off point falls back to the pick-up point, so a segment without a DOL location is
        /// treated as a return to the start.
        /// </summary>
        private T GetBasicCarInfo<T>(XElement item) where T : CarBasic, new()
        {
            XElement travelProduct = item.Element("travelProduct");
            XElement typicalCarData = item.Element("typicalCarData");
            var pickUpCode = ExtractIATACode("176", typicalCarData);
            if (string.IsNullOrEmpty(pickUpCode))
            {
                pickUpCode =
                    travelProduct.Element("boardpointDetail")
                        .Element("cityCode")
                        .Value;
            }

            var dropOffCode = ExtractIATACode("DOL", typicalCarData);
            if (string.IsNullOrEmpty(dropOffCode))
            {
                dropOffCode = pickUpCode;
            }

            var pickUpTimeRecord = typicalCarData.Descendants("pickupDropoffTimes")
                .Descendants("beginDateTime");
            // Structured beginDateTime fields are combined into a DateTime with seconds set to 0.
            // The DateTime constructor throws for out-of-range parts such as month 13. When there
            // is no beginDateTime, depDate is parsed by DateTimeConverter.ConvertHostFormat.
            DateTime pickUpDate = pickUpTimeRecord.Any()
                ? new DateTime(Convert.ToInt32(pickUpTimeRecord.First().Element("year").Value),
                    Convert.ToInt32(pickUpTimeRecord.First().Element("month").Value),
                    Convert.ToInt32(pickUpTimeRecord.First().Element("day").Value),
                    Convert.ToInt32(pickUpTimeRecord.First().Element("hour").Value),
                    Convert.ToInt32(pickUpTimeRecord.First().Element("minutes").Value), 0)
                : DateTimeConverter.ConvertHostFormat(travelProduct.Element("product").Element("depDate").Value);

            var dropOffTimeRecord = typicalCarData.Descendants("pickupDropoffTimes")
                .Descendants("endDateTime");
            // Same as pick-up, using endDateTime or, failing that, arrDate.
            DateTime dropOffDate = dropOffTimeRecord.Any()
                ? new DateTime(Convert.ToInt32(dropOffTimeRecord.First().Element("year").Value),
                    Convert.ToInt32(dropOffTimeRecord.First().Element("month").Value),
                    Convert.ToInt32(dropOffTimeRecord.First().Element("day").Value),
                    Convert.ToInt32(dropOffTimeRecord.First().Element("hour").Value),
                    Convert.ToInt32(dropOffTimeRecord.First().Element("minutes").Value), 0)
                : DateTimeConverter.ConvertHostFormat(travelProduct.Element("product").Element("arrDate").Value);

            // Status, vendor code and confirmation number use ?. so a missing element leaves them
            // null. Convert.ToInt32 of a null string returns 0, so a missing quantity gives
            // NumberOfCars 0.
            T newCar = new T
            {
                OrigData = "",
                OrigNumber = Convert.ToInt32(item.Element("elementManagementItinerary").Element("lineNumber").Value),
                OrigSegmentAssociation =
                    new StarString(GDSCache.AssociationsAndCharacter,
                        item.Element("elementManagementItinerary").Element("lineNumber").Value),
                StartDateTime = pickUpDate,
                StartPoint = pickUpCode,
                Status = new Status() { Code = item.Element("relatedProduct")?.Element("status")?.Value },
                Vendor = new Vendor
                {
                    Code = travelProduct.Element("companyDetail")?.Element("identification")?.Value,
                    Type = Vendor.VendorType.Car
                },
                ConfirmationNumber = typicalCarData.Element("cancelOrConfirmNbr")?.Element("reservation")?.Element("controlNumber")?.Value,
                EndDateTime = dropOffDate,
                EndPoint = dropOffCode,
                NumberOfCars = (Convert.ToInt32(item.Element("relatedProduct")?.Element("quantity")?.Value))
            };
            // Compared against the local clock, so a car becomes past once its drop-off date and
            // time has elapsed.
            newCar.IsPast = DateTime.Now > dropOffDate;
            return newCar;
        }

        /// <summary>
        /// Parses free-text location data in three layouts, tried in order. The layout is
        /// "A1-street-CI-city-CO-country-ZP-postcode-PH-phone", whose parts are space-collapsed and
        /// trimmed. For example, "A1-1 MAIN  ST-CI-TOWN-CO-XX-ZP-12345-PH-555" gives street "1 MAIN
        /// ST", city "TOWN", country "XX", postcode "12345" and phone "555".
        /// </summary>
        private CarLocationDetails DecipherAddressDetails(string addressInfo, string addressType)
        {
            string pattern =
                @"A1\-(?<Street>.*)\-CI\-(?<City>.*)\-CO\-(?<Country>.*)\-ZP\-(?<PostCode>.*)\-PH\-(?<Phone>.*)";

            Match address1Match = Regex.Match(addressInfo, pattern);
            if (address1Match.Success)
            {
                const string removeDup = @" +";
                string streetInfo = Regex.Replace(address1Match.Groups["Street"].Value, removeDup, " ").Trim();
                string cityInfo = Regex.Replace(address1Match.Groups["City"].Value, removeDup, " ").Trim();
                string countryInfo = Regex.Replace(address1Match.Groups["Country"].Value, removeDup, " ").Trim();
                string postCode = Regex.Replace(address1Match.Groups["PostCode"].Value, removeDup, " ").Trim();
                string phone = Regex.Replace(address1Match.Groups["Phone"].Value, removeDup, " ").Trim();
                return new CarLocationDetails
                {
                    LocationAddress = new Address()
                    {
                        AddressData = new List<string>() { streetInfo, cityInfo, countryInfo },
                        PostCode = postCode,
                        Type = addressType
                    },
                    LocationPhone = phone
                };
            }

            // The second layout is 6–8 word characters, '*', then the address. For example,
            // "ABCT01*1 MAIN ST" gives location code "ABCT01" and one address line.
            Match address2Match =
                Regex.Match(addressInfo,
                    @"^(?<LocationCode>\w{6,8})\*(?<Address>.*)");
            if (address2Match.Success)
            {
                return new CarLocationDetails(address2Match.Groups["LocationCode"].Value)
                {
                    LocationAddress = { AddressData = { address2Match.Groups["Address"].Value }, Type = addressType }
                };
            }

            // As a last resort, each '-'-separated piece becomes an address line; text without a
            // dash becomes a single line.
            string[] locationData = addressInfo.Split('-');
            if (locationData.Any())
            {
                return new CarLocationDetails()
                {
                    LocationAddress = new Address()
                    {
                        AddressData = locationData.ToList(),
                        Type = addressType
                    }
                };
            }

            return new CarLocationDetails();
        }

        /// <summary>
        /// Reads either a rate-info pickupDropoffLocation or a deliveryAndCollection record, so it
        /// accepts both element spellings: address or addressDeliveryCollection, phone or
        /// phoneNumber, and telephoneNumber or telephoneNumberDetails. A null input yields an empty
        /// CarLocationDetails.
        /// </summary>
        private CarLocationDetails DecipherAddressDetailsFromRateInfoOrDelCol(XElement pudoLocation, string addressType)
        {
            if (pudoLocation != null)
            {
                string pudoLocationCode = ExtractLocationCodeFromCarRateInfo(pudoLocation);

                CarLocationDetails clDetails =
                    !string.IsNullOrWhiteSpace(pudoLocationCode)
                        ? new CarLocationDetails(pudoLocationCode)
                        : new CarLocationDetails();

                // Phones, opening hours and the Type label are read only inside this branch, so a
                // record without an address element yields only the location code.
                var addressRec = pudoLocation.Elements().FirstOrDefault(el => el.Name == "address" || el.Name == "addressDeliveryCollection");
                if (addressRec != null)
                {
                    var addressDetails = addressRec.Element("addressDetails");
                    if (addressDetails != null)
                    {
                        // Address lines are appended in a fixed order: line1, line2, city, region
                        // code (only when it is not blank) and country code. The postal code is
                        // stored separately.
                        var addressLine1 = addressDetails.Element("line1");
                        if (addressLine1 != null)
                        {
                            clDetails.LocationAddress.AddressData.Add(addressLine1.Value);
                        }

                        var addressLine2 = addressDetails.Element("line2");
                        if (addressLine2 != null)
                        {
                            clDetails.LocationAddress.AddressData.Add(addressLine2.Value);
                        }
                    }

                    var city = addressRec.Element("city");
                    if (city != null)
                    {
                        clDetails.LocationAddress.AddressData.Add(city.Value);
                    }

                    var region = addressRec.Element("regionDetails");
                    if (region != null)
                    {
                        var countryRegionCode = region.Element("code");
                        if (countryRegionCode != null && !string.IsNullOrEmpty(countryRegionCode.Value.Trim()))
                        {
                            clDetails.LocationAddress.AddressData.Add(countryRegionCode.Value);
                        }
                    }

                    var countryCode = addressRec.Element("countryCode");
                    if (countryCode != null)
                    {
                        clDetails.LocationAddress.AddressData.Add(countryCode.Value);
                    }

                    clDetails.LocationAddress.PostCode = addressRec.Element("zipCode")?.Value;

                    var phoneDetails = pudoLocation.Elements().Where(el =>
                        el.Name == "phone" || el.Name == "phoneNumber");
                    if (phoneDetails.Any())
                    {
                        // For each phone entry, one with emailAddress sets LocationEmail, a FAX
                        // type sets LocationFax, and anything else sets LocationPhone. Later
                        // entries of the same kind overwrite earlier ones.
                        foreach (var br in phoneDetails)
                        {
                            if (br.Element("emailAddress") != null)
                            {
                                clDetails.LocationEmail = br.Element("emailAddress")?.Value;
                            }
                            else if (br.Element("phoneOrEmailType")?.Value == "FAX")
                            {
                                clDetails.LocationFax = br.Elements().FirstOrDefault(el =>
                                    el.Name == "telephoneNumber" || el.Name == "telephoneNumberDetails")
                                    ?.Element("telephoneNumber")?.Value;
                            }
                            else
                            {
                                clDetails.LocationPhone = br.Elements().FirstOrDefault(el =>
                                    el.Name == "telephoneNumber" || el.Name == "telephoneNumberDetails")
                                    ?.Element("telephoneNumber")?.Value;
                            }
                        }
                    }

                    // Builds "start - end" from the raw hour and minutes strings. For example,
                    // 8/00 and 18/30 give "8:00 - 18:30". With only an end time the result is " -
                    // 18:30".
                    var openingHoursRec = pudoLocation.Element("openingHours");
                    if (openingHoursRec != null)
                    {
                        string openingHours = string.Empty;
                        var opensRec = openingHoursRec.Element("beginDateTime");
                        if (opensRec != null)
                        {
                            string startHour = opensRec.Element("hour")?.Value;
                            string startMinute = opensRec.Element("minutes")?.Value;
                            openingHours = startHour + ":" + startMinute;
                        }

                        var closesRec = openingHoursRec.Element("endDateTime");
                        if (closesRec != null)
                        {
                            string endHour = closesRec.Element("hour")?.Value;
                            string endMinute = closesRec.Element("minutes")?.Value;
                            openingHours = openingHours + " - " + endHour + ":" + endMinute;
                        }

                        clDetails.BusinessHours = openingHours;
                    }

                    clDetails.LocationAddress.Type = addressType;
                }

                return clDetails;
            }

            return new CarLocationDetails();
        }

        /// <summary>
        /// Returns the code of the first firstLocationDetails found under locationInfo of the given
        /// type. Otherwise it returns the name of a locationDescription with code 1A, or an empty
        /// string when neither is found.
        /// </summary>
        private string ExtractIATACode(string locationType, XElement xml)
        {
            var locationInfo = xml.Descendants("locationInfo")
                .Where(li => li.Element("locationType").Value == locationType);
            if (locationInfo.Any())
            {
                var fLocDetails = locationInfo.Descendants("firstLocationDetails");
                if (fLocDetails.Any())
                {
                    return fLocDetails.First().Element("code").Value;
                }

                var pickUpLocation = locationInfo.Descendants("locationDescription").Where(ld => ld.Element("code").Value == "1A");
                if (pickUpLocation.Any())
                {
                    return pickUpLocation.First().Element("name").Value;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Prefers the first locationDescription name within a matching locationInfo that also has
        /// firstLocationDetails. Otherwise it takes the CPY name up to the first '*', then the 1A
        /// name. A three-character result gets "T01" appended: "ABC*..." gives "ABCT01", while
        /// "ABCT02*..." stays "ABCT02".
        /// </summary>
        private string ExtractLocationCode(string locationType, XElement xml)
        {
            var locationInfo = xml.Descendants("locationInfo")
                .Where(li => li.Element("locationType").Value == locationType);
            if (locationInfo.Any())
            {
                var fLocDetails = locationInfo.Where(tli =>
                    tli.Descendants("firstLocationDetails").Any());
                if (fLocDetails.Any())
                {
                    return fLocDetails.Descendants("locationDescription").First().Element("name")
                        .Value;
                }

                var pickUpLocation = locationInfo.Descendants("locationDescription").Where(ld => ld.Element("code").Value == "CPY");
                if (pickUpLocation.Any())
                {
                    var locCode = pickUpLocation.First().Element("name").Value.Split('*')[0];
                    return locCode.Length == 3 ? locCode + "T01" : locCode;
                }

                var pickUp1ALocation = locationInfo.Descendants("locationDescription").Where(ld => ld.Element("code").Value == "1A");
                if (pickUp1ALocation.Any())
                {
                    var locCode = pickUp1ALocation.First().Element("name").Value;
                    return locCode.Length == 3 ? locCode + "T01" : locCode;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the nested telephoneNumber value when a number element exists, otherwise
        /// emailAddress. It returns null when neither is present.
        /// </summary>
        private static string ReadTelephoneNumber(XElement phone)
        {
            return phone.Elements().FirstOrDefault(el =>
                       el.Name == "telephoneNumber" || el.Name == "telephoneNumberDetails")
                       ?.Element("telephoneNumber")?.Value
                   ?? phone.Element("emailAddress")?.Value;
        }

        /// <summary>
        /// Works like ExtractLocationCode, but searches locationCode elements, has no
        /// firstLocationDetails preference, and accepts both "1A" and "IA" description codes.
        /// Three-character codes are padded with "T01" in the same way.
        /// </summary>
        private string ExtractLocationCodeFromCarRateInfo(XElement xml)
        {
            var locationInfo = xml.Descendants("locationCode");
            if (locationInfo.Any())
            {
                var pickUpLocation = locationInfo.Descendants("locationDescription").Where(ld => ld.Element("code").Value == "CPY");
                if (pickUpLocation.Any())
                {
                    var locCode = pickUpLocation.First().Element("name").Value.Split('*')[0];
                    return locCode.Length == 3 ? locCode + "T01" : locCode;
                }

                var pickUp1ALocation = locationInfo.Descendants("locationDescription").Where(ld => ld.Element("code").Value == "1A" || ld.Element("code").Value == "IA");
                if (pickUp1ALocation.Any())
                {
                    var locCode = pickUp1ALocation.First().Element("name").Value;
                    return locCode.Length == 3 ? locCode + "T01" : locCode;
                }
            }

            return string.Empty;
        }
    }
}
