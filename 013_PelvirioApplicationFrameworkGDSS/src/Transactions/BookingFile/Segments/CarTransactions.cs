/*
 * Reads car rental segments from the cached reservation XML in GDSCache.GDSPNR and maps them to
 * CarBasic or Car models. GetCarsBasic maps every Vehicle element, while GetCars and
 * GetPassiveCars split segments on a LineStatus of "GK". All three route through GetBasicCarInfo
 * for the shared fields, and the two full-model methods then go through GetCommonCars for car
 * type, locations, rates, commission and extra segment data. A location known only by name or code
 * can be resolved by sending a structured request through GDSConnector. The reply to that request
 * is then read back from the shared GDSCache.LastStructuredResponse. Free-text charges and
 * location names are parsed with regex patterns loaded by key through
 * ZENMETRAConfigHelper.RegExFromSOA, and the named groups that match decide which Car fields are
 * filled.
 */
namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.Segments
{
    using global::Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments;
    using global::Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
    using global::Pelvirio.ApplicationFramework.Models.General;
    using global::Pelvirio.ApplicationFramework.Shared.Helpers;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;

    /// <summary>
    /// Holds no fields of its own; every call re-reads the static GDSCache, so results reflect
    /// whatever reservation is cached at the moment of the call.
    /// </summary>
    public class CarTransactions : ICarTransactions
    {
        /// <summary>
        /// Includes every Vehicle element whatever its status, so "GK" cars appear here too. Unlike
        /// GetCars, it hands the Vehicle element itself (not its parent Segment) to
        /// GetBasicCarInfo. A reservation without vehicles gives an empty list.
        /// </summary>
        public List<CarBasic> GetCarsBasic()
        {
            List<CarBasic> carsBasic = new List<CarBasic>();

            // Each step uses Descendants, so Vehicle elements are found at any depth below a
            // Segment, not only as direct children.
            var carSegs = GDSCache.GDSPNR
                .Descendants(GDSCache.SNSGetRes + "PassengerReservation")
                .Descendants(GDSCache.SNSGetRes + "Segments")
                .Descendants(GDSCache.SNSGetRes + "Segment")
                .Descendants(GDSCache.SNSGetRes + "Vehicle");

            foreach (var carSeg in carSegs)
            {
                carsBasic.Add(GetBasicCarInfo<CarBasic>(carSeg));
            }

            return carsBasic;
        }

        /// <summary>
        /// Full models for segments whose Vehicle line status is anything except "GK";
        /// GetPassiveCars takes exactly the "GK" ones, so between them every segment with a Vehicle
        /// child is covered once.
        /// </summary>
        public List<Car> GetCars()
        {
            // The Vehicle null check runs before LineStatus is read, so segments of other kinds
            // are dropped first; whole segments are passed on because GetCommonCars also needs the
            // Product sibling of Vehicle.
            var carSegs = GDSCache.GDSPNR
                .Descendants(GDSCache.SNSGetRes + "PassengerReservation")
                .Descendants(GDSCache.SNSGetRes + "Segments")
                .Descendants(GDSCache.SNSGetRes + "Segment")
                .Where(seg => seg.Element(GDSCache.SNSGetRes + "Vehicle") != null && seg.Element(GDSCache.SNSGetRes + "Vehicle").Element(GDSCache.SNSGetRes + "LineStatus").Value != "GK");

            return GetCommonCars(carSegs);
        }

        public List<Car> GetPassiveCars()
        {
            var carSegs = GDSCache.GDSPNR
                .Descendants(GDSCache.SNSGetRes + "PassengerReservation")
                .Descendants(GDSCache.SNSGetRes + "Segments")
                .Descendants(GDSCache.SNSGetRes + "Segment")
                .Where(seg => seg.Element(GDSCache.SNSGetRes + "Vehicle") != null && seg.Element(GDSCache.SNSGetRes + "Vehicle").Element(GDSCache.SNSGetRes + "LineStatus").Value == "GK");

            return GetCommonCars(carSegs);
        }

        /// <summary>
        /// Generic so CarBasic and the richer Car share one mapping of the common fields; item must
        /// be a Vehicle element. The sequence and isPast attributes are read with .Value directly
        /// and so must be present, whereas child elements use ?. and yield null when absent.
        /// </summary>
        private T GetBasicCarInfo<T>(XElement item) where T : CarBasic, new()
        {
            T editableCar = new T();

            // The same sequence attribute feeds both the numeric OrigNumber and the association
            // string, e.g. sequence "3" gives OrigNumber 3.
            editableCar.OrigNumber = Convert.ToInt32(item.Attribute("sequence").Value);
            editableCar.OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, item.Attribute("sequence").Value);

            // Segment
            editableCar.StartDateTime = DateTimeConverter.ConvertHostFormat(item.Element(GDSCache.SNSGetRes + "PickUpDateTime")?.Value, true);
            // StartPoint holds the pickup location code; GetCommonCars later passes it as the
            // fallback code when resolving the pickup location.
            editableCar.StartPoint = item.Element(GDSCache.SNSGetRes + "PickUpLocation")?.Element(GDSCache.SNSGetRes + "LocationCode")?.Value;
            editableCar.Status = new Status { Type = Status.StatusType.Code, Code = item.Element(GDSCache.SNSGetRes + "LineStatus")?.Value };

            // Vendor
            editableCar.Vendor = new Vendor { Type = Vendor.VendorType.Supplier, Code = item.Element(GDSCache.SNSGetRes + "VendorCode")?.Value?.Trim() };

            // New
            editableCar.IsPast = item.Attribute("isPast").Value == "true";
            // Trailing dashes are stripped, e.g. "ABC123--" becomes "ABC123".
            editableCar.ConfirmationNumber = item.Element(GDSCache.SNSGetRes + "ConfId")?.Value?.TrimEnd('-');
            editableCar.EndDateTime = DateTimeConverter.ConvertHostFormat(item.Element(GDSCache.SNSGetRes + "ReturnDateTime")?.Value, true);
            // Convert.ToInt32 returns 0 for a null string, so a missing PricedEquipment or
            // Quantity gives NumberOfCars 0; a non-numeric value throws FormatException.
            editableCar.NumberOfCars = Convert.ToInt32(item.Element(GDSCache.SNSGetRes + "PricedEquipment")?.Element(GDSCache.SNSGetRes + "Quantity")?.Value);

            T car = editableCar;

            // EndPoint is only assigned when ReturnLocation exists; GetCommonCars treats a null
            // EndPoint like a return to the pickup location.
            if (item.Element(GDSCache.SNSGetRes + "ReturnLocation") != null)
            {
                car.EndPoint = item.Element(GDSCache.SNSGetRes + "ReturnLocation")?.Element(GDSCache.SNSGetRes + "LocationCode")?.Value;
            }

            // Uses the same "GK" test as the GetCars/GetPassiveCars split, so every car from
            // GetPassiveCars has IsPassive true.
            car.IsPassive = car.Status.Code == "GK";

            return car;
        }

        /// <summary>
        /// Builds one Car per segment in a fixed order: common fields, car type, pickup and
        /// drop-off details, rates, commission, then extra segment info. CarType must be set before
        /// any location lookup, because GetAdditionalVehicleLocationInformation matches vendor
        /// makes against newCar.CarType.Code. Each segment can trigger at most two structured
        /// requests, one for pickup and one for drop-off.
        /// </summary>
        private List<Car> GetCommonCars(IEnumerable<XElement> carSegs)
        {
            List<Car> cars = new List<Car>();

            foreach (var carSeg in carSegs)
            {
                var vehData = carSeg.Element(GDSCache.SNSGetRes + "Vehicle");
                // Product sits beside Vehicle in the same Segment and uses the SNSOpenRes
                // namespace rather than SNSGetRes; it is only read for commission.
                var productData = carSeg.Element(GDSCache.SNSGetRes + "Product");

                Car newCar = GetBasicCarInfo<Car>(vehData);

                // Car Type
                newCar.CarType = new CarType { Code = vehData.Element(GDSCache.SNSGetRes + "PricedEquipment")?.Element(GDSCache.SNSGetRes + "EquipType")?.Value };

                // With a Delivery element its address fields are used as-is and typed "Delivery"
                // with no request. Otherwise the pickup is resolved from the LocationName text or
                // the StartPoint code.
                var deliveryDetailsEle = vehData.Element(GDSCache.SNSGetRes + "Delivery");
                if (deliveryDetailsEle != null)
                {
                    newCar.PickUpLocationDetails = GetDeliveryCollectionDetails(deliveryDetailsEle);
                    newCar.PickUpLocationDetails.LocationAddress.Type = "Delivery";
                }
                else
                {
                    // A missing LocationName becomes an empty string, which makes the lookup skip
                    // name parsing and work from StartPoint alone.
                    var locationNameFromXML = vehData.Element(GDSCache.SNSGetRes + "PickUpLocation")?.Element(GDSCache.SNSGetRes + "LocationName")?.Value ?? string.Empty;
                    newCar.PickUpLocationDetails = this.GetAdditionalVehicleLocationInformation(newCar, locationNameFromXML, newCar.StartPoint);
                }

                // Drop-off is chosen in priority order: Collection element, then a named
                // ReturnLocation, then an EndPoint differing from StartPoint, then (after a
                // delivery pickup) the PickUpLocation itself, else the pickup details. E.g.
                // StartPoint "AAA", EndPoint "BBB" and no ReturnLocation name give a code-only
                // lookup for "BBB".
                var collectionDetailsEle = vehData.Element(GDSCache.SNSGetRes + "Collection");
                if (collectionDetailsEle != null)
                {
                    newCar.DropOffLocationDetails = GetDeliveryCollectionDetails(collectionDetailsEle);
                    newCar.DropOffLocationDetails.LocationAddress.Type = "Collection";
                }
                else
                {
                    var returnLocation = vehData.Element(GDSCache.SNSGetRes + "ReturnLocation")?.Element(GDSCache.SNSGetRes + "LocationName")?.Value;
                    if (returnLocation != null)
                    {
                        newCar.DropOffLocationDetails = this.GetAdditionalVehicleLocationInformation(newCar, returnLocation, newCar.EndPoint);
                    }
                    else if (newCar.EndPoint != null && newCar.StartPoint != newCar.EndPoint)
                    {
                        newCar.DropOffLocationDetails = this.GetAdditionalVehicleLocationInformation(newCar, string.Empty, newCar.EndPoint);
                    }
                    else if (deliveryDetailsEle != null)
                    {
                        var locationNameFromXML = vehData.Element(GDSCache.SNSGetRes + "PickUpLocation")?.Element(GDSCache.SNSGetRes + "LocationName")?.Value ?? string.Empty;
                        newCar.DropOffLocationDetails = this.GetAdditionalVehicleLocationInformation(newCar, locationNameFromXML, newCar.StartPoint);
                    }
                    else
                    {
                        // Same-location return: the drop-off details are the pickup details.
                        newCar.DropOffLocationDetails = newCar.PickUpLocationDetails;
                    }
                }

                // All rate fields come from free text under RentalRate/VehicleCharges; a missing
                // element or unmatched group leaves the related Car fields unset.
                var rentalRate = vehData.Element(GDSCache.SNSGetRes + "RentalRate");

                if (rentalRate != null)
                {
                    newCar.RateCode = rentalRate.Element(GDSCache.SNSGetRes + "RateQualifierCode")?.Value;
                    newCar.BillingReference = rentalRate.Element(GDSCache.SNSGetRes + "BillingReference")?.Value;

                    var vehicleCharges = rentalRate.Element(GDSCache.SNSGetRes + "VehicleCharges");

                    if (vehicleCharges != null)
                    {
                        var charge = vehicleCharges.Element(GDSCache.SNSGetRes + "VehicleChargeAmount");

                        if (charge != null)
                        {
                            // The configured car-charge pattern must expose the named groups read
                            // below: Amount, Currency, RateType and an optional OtherInfo block
                            // with DailyAllowance, ExtraDay (ExtraDayAmt, ExtraDayAllowance),
                            // ExtraHour (ExtraHourAmt) and ExtraMIKMCharge (ExtraMIKMAmt,
                            // ExtraMIKMType). A group name the pattern lacks reads as unsuccessful
                            // with an empty value, so renaming a group in configuration silently
                            // drops that field.
                            var match = Regex.Match(charge.Value,
                                ZENMETRAConfigHelper.RegExFromSOA("Sabre_CarChargeAmount"));
                            if (match.Success)
                            {
                                if (match.Groups["Amount"].Success)
                                {
                                    newCar.Rate = new Money
                                    {
                                        AmountAsString = match.Groups["Amount"].Value,
                                        Currency = match.Groups["Currency"].Value
                                    };
                                }

                                // Assigned even when RateType did not match, in which case
                                // RateDuration becomes an empty string.
                                newCar.RateDuration = match.Groups["RateType"].Value;

                                if (match.Groups["OtherInfo"].Success)
                                {
                                    if (match.Groups["DailyAllowance"].Success)
                                    {
                                        // TrimEnd removes every trailing 'F', e.g. "150F" gives
                                        // "150".
                                        newCar.MileageAllowanceDaily =
                                            match.Groups["DailyAllowance"].Value.TrimEnd('F');
                                    }

                                    if (match.Groups["ExtraDay"].Success)
                                    {
                                        // All extra charges reuse the one Currency group captured
                                        // with the main amount.
                                        newCar.AdditionalDayRateAmount = new Money
                                        {
                                            AmountAsString = match.Groups["ExtraDayAmt"].Value,
                                            Currency = match.Groups["Currency"].Value
                                        };
                                        // Overwrites the value set from DailyAllowance above, so
                                        // ExtraDayAllowance wins when both groups match.
                                        newCar.MileageAllowanceDaily =
                                            match.Groups["ExtraDayAllowance"].Value.TrimEnd('F');
                                    }

                                    if (match.Groups["ExtraHour"].Success)
                                    {
                                        newCar.AdditionalHourRateAmount = new Money
                                        {
                                            AmountAsString = match.Groups["ExtraHourAmt"].Value,
                                            Currency = match.Groups["Currency"].Value
                                        };
                                    }

                                    if (match.Groups["ExtraMIKMCharge"].Success)
                                    {
                                        newCar.AdditionalMileageRateAmount = new Money
                                        {
                                            AmountAsString = match.Groups["ExtraMIKMAmt"].Value,
                                            Currency = match.Groups["Currency"].Value
                                        };

                                        newCar.MileageOrKilometers = match.Groups["ExtraMIKMType"].Value;
                                    }
                                }
                            }
                            else
                            {
                                // Fallback for charge text the main pattern does not fit: only an
                                // amount is taken, its currency comes from
                                // StartPointIATA.CurrencyCode rather than the text, and no
                                // allowance or extra charges are filled.
                                var matchOtherCompanies = Regex.Match(charge.Value,
                                    ZENMETRAConfigHelper.RegExFromSOA("Sabre_MoneyAmount"));
                                if (matchOtherCompanies.Success)
                                {
                                    newCar.Rate = new Money
                                    {
                                        AmountAsString = matchOtherCompanies.Groups["Amount"].Value,
                                        Currency = newCar.StartPointIATA.CurrencyCode
                                    };
                                }
                            }
                        }

                        var approxTotal = vehicleCharges.Element(GDSCache.SNSGetRes + "ApproximateTotalChargeAmount");

                        if (approxTotal != null)
                        {
                            // Parsed before commission, which borrows ApproximateTotal's currency
                            // further down.
                            var match = Regex.Match(approxTotal.Value, ZENMETRAConfigHelper.RegExFromSOA("Sabre_CarApproxTotalAmount"));

                            if (match.Success)
                            {
                                newCar.ApproximateTotal = new Money { AmountAsString = match.Groups["Amount"].Value, Currency = match.Groups["Currency"].Value };

                                if (match.Groups["OtherInfo"].Success)
                                {
                                    // MileageAllowance and MileageAllowanceTotal both receive the
                                    // same trimmed Allowance value.
                                    newCar.MileageAllowance = match.Groups["Allowance"].Value.TrimEnd('F');
                                    newCar.MileageAllowanceTotal = match.Groups["Allowance"].Value.TrimEnd('F');

                                    if (match.Groups["SpecEquipAmt"].Success)
                                    {
                                        newCar.SpecialEquipmentAmount = new Money { AmountAsString = match.Groups["SpecEquipAmt"].Value, Currency = match.Groups["Currency"].Value };
                                    }

                                    if (match.Groups["MandatoryCharges"].Success)
                                    {
                                        newCar.RateMandatoryCharges = new Money { AmountAsString = match.Groups["MandatoryChargesAmt"].Value, Currency = match.Groups["Currency"].Value };
                                    }
                                }
                            }
                        }

                        var dropOff = vehicleCharges.Element(GDSCache.SNSGetRes + "DropOffCharge");

                        if (dropOff != null)
                        {
                            // The drop-off text carries no currency; it takes Rate's currency, or
                            // "" when no rate was parsed, so this must stay after the charge
                            // parsing above.
                            var match = Regex.Match(dropOff.Value, ZENMETRAConfigHelper.RegExFromSOA("Sabre_MoneyAmount"));

                            if (match.Success)
                            {
                                newCar.DropOffCharge = new Money() { AmountAsString = match.Groups["Amount"].Value, Currency = newCar.Rate?.Currency ?? "" };
                            }
                        }
                    }
                }

                // Every level of this path is null-propagated, so a missing level simply skips
                // commission.
                var invoicePricingElement = productData.Element(GDSCache.SNSOpenRes + "ProductDetails")?
                    .Element(GDSCache.SNSOpenRes + "Vehicle")?.Element(GDSCache.SNSOpenRes + "VehicleVendorAvail")?
                    .Element(GDSCache.SNSOpenRes + "VehicleResCore")?.Element(GDSCache.SNSOpenRes + "Charge");

                if (invoicePricingElement != null)
                {
                    var comElement = invoicePricingElement.Element(GDSCache.SNSOpenRes + "Commission");
                    if (comElement != null)
                    {
                        // Markers are removed before parsing, e.g. amount "25.00@" gives 25.00 and
                        // percent "10PCT" gives 10; decimal.TryParse follows the current culture,
                        // and a failed parse leaves the field unset instead of throwing.
                        if (decimal.TryParse(comElement.Attribute("amount")?.Value?.Replace("@", ""), out var comAmount))
                        {
                            // Currency is null when ApproximateTotal was not parsed.
                            newCar.CommissionAmount = new Money() { Amount = comAmount, Currency = newCar.ApproximateTotal?.Currency };
                        }

                        if (decimal.TryParse(comElement.Attribute("percent")?.Value?.Replace("PCT", ""), out var comPercentage))
                        {
                            newCar.CommissionPercentage = comPercentage;
                        }
                    }
                }

                // HasElements skips an empty VehSegmentInfo element, leaving these fields as they
                // were.
                var additionalDetails = vehData.Element(GDSCache.SNSGetRes + "VehSegmentInfo");

                if (additionalDetails != null && additionalDetails.HasElements)
                {
                    newCar.CorporateID = additionalDetails.Element(GDSCache.SNSGetRes + "CorporateID")?.Value;
                    newCar.CustomerID = additionalDetails.Element(GDSCache.SNSGetRes + "ClientID")?.Value;
                    newCar.FrequentTraveller = additionalDetails.Element(GDSCache.SNSGetRes + "CustLoyaltyMembershipID")?.Value;

                    foreach (var specEquipment in additionalDetails.Elements(GDSCache.SNSGetRes + "SpecialEquipment"))
                    {
                        // Each value is appended after a space, starting from the current
                        // SpecialEquipment (null + " " is " " in C#); the Trim below drops the
                        // leading space, e.g. codes A and B build " A B", then "A B".
                        newCar.SpecialEquipment = newCar.SpecialEquipment + " " + specEquipment.Value;
                    }

                    if (!string.IsNullOrEmpty(newCar.SpecialEquipment))
                    {
                        newCar.SpecialEquipment = newCar.SpecialEquipment.Trim();
                    }

                    // Text elements at any depth under Remarks are joined the same way as the
                    // equipment codes.
                    foreach (var text in additionalDetails.Descendants(GDSCache.SNSGetRes + "Remarks").Descendants(GDSCache.SNSGetRes + "Text"))
                    {
                        newCar.SpecialInformation = newCar.SpecialInformation + " " + text.Value;
                    }

                    if (!string.IsNullOrEmpty(newCar.SpecialInformation))
                    {
                        newCar.SpecialInformation = newCar.SpecialInformation.Trim();
                    }
                }

                newCar.TourCode = vehData.Element(GDSCache.SNSGetRes + "TourCode")?.Value;

                // FlightNumber is only read when AirVendorCode is present; a flight number without
                // a vendor is ignored.
                var vendorCode = vehData.Element(GDSCache.SNSGetRes + "AirVendorCode");

                if (vendorCode != null)
                {
                    newCar.PickUpAssocFlightVendor = new Vendor { Code = vendorCode.Value };
                    newCar.PickUpAssocFlightNumber = vehData.Element(GDSCache.SNSGetRes + "FlightNumber")?.Value;
                }

                cars.Add(newCar);
            }

            return cars;
        }

        /// <summary>
        /// Builds location details straight from a Delivery or Collection element, with no request.
        /// Address parts are added in the fixed order address, city, state, country, skipping blank
        /// or whitespace-only values; postcode and phone go to their own fields. The code assumes a
        /// new CarLocationDetails already has a LocationAddress with an AddressData list, and the
        /// caller sets the Type afterwards.
        /// </summary>
        private CarLocationDetails GetDeliveryCollectionDetails(XElement delOrColData)
        {
            CarLocationDetails cld = new CarLocationDetails();

            var address = delOrColData.Element(GDSCache.SNSGetRes + "Address")?.Value;
            var city = delOrColData.Element(GDSCache.SNSGetRes + "City")?.Value;
            var state = delOrColData.Element(GDSCache.SNSGetRes + "State")?.Value;
            var country = delOrColData.Element(GDSCache.SNSGetRes + "Country")?.Value;
            var postcode = delOrColData.Element(GDSCache.SNSGetRes + "ZipCode")?.Value;

            var phone = delOrColData.Element(GDSCache.SNSGetRes + "Phone")?.Value;

            if (!string.IsNullOrWhiteSpace(address))
            {
                cld.LocationAddress.AddressData.Add(address);
            }

            if (!string.IsNullOrWhiteSpace(city))
            {
                cld.LocationAddress.AddressData.Add(city);
            }

            if (!string.IsNullOrWhiteSpace(state))
            {
                cld.LocationAddress.AddressData.Add(state);
            }

            if (!string.IsNullOrWhiteSpace(country))
            {
                cld.LocationAddress.AddressData.Add(country);
            }

            if (!string.IsNullOrWhiteSpace(postcode))
            {
                cld.LocationAddress.PostCode = postcode;
            }

            if (!string.IsNullOrWhiteSpace(phone))
            {
                cld.LocationPhone = phone;
            }

            return cld;
        }

        /// <summary>
        /// A location name that fails the configured pattern is returned as plain text, and so is a
        /// code longer than three characters; either way no request is sent. Otherwise a structured
        /// location request goes out, keyed by the parsed or given code, the dates and the vendor.
        /// Besides its return value it sets newCar.CarTypeExample, so CarType, Vendor,
        /// StartDateTime and EndDateTime must already be filled on newCar.
        /// </summary>
        private CarLocationDetails GetAdditionalVehicleLocationInformation(Car newCar, string locationNameFromXML, string alternativeLocationCode)
        {
            CarLocationDetails vehLocDetails = new CarLocationDetails();

            var locationOrAltCode = alternativeLocationCode;

            // An empty name skips parsing, so the request uses alternativeLocationCode unchanged.
            if (!string.IsNullOrEmpty(locationNameFromXML))
            {
                var carLocationMatch = Regex.Match(locationNameFromXML, ZENMETRAConfigHelper.RegExFromSOA("Sabre_CarLocationCodeAndName"));

                if (carLocationMatch.Success)
                {
                    vehLocDetails.LocationMainCode = carLocationMatch.Groups["LocMainCode"].Value;
                    vehLocDetails.LocationCategory = carLocationMatch.Groups["LocCategory"].Value;
                    vehLocDetails.LocationNumber = carLocationMatch.Groups["LocNumber"].Value;
                    vehLocDetails.LocationName = carLocationMatch.Groups["LocName"].Value;
                    // FullLocationCode is read after the four parts are set and replaces the
                    // alternative code in the request.
                    locationOrAltCode = vehLocDetails.FullLocationCode;
                }
                else
                {
                    // An unparsed name becomes free text with no request and no CarTypeExample.
                    vehLocDetails.LocationName = locationNameFromXML;
                    vehLocDetails.LocationAddress.AddressData.Add(locationNameFromXML);
                    return vehLocDetails;
                }
            }

            // Tests the original alternativeLocationCode even after a successful name match, so a
            // longer code returns here with LocationName replaced by that code; codes of three
            // characters or fewer continue to the request.
            if (alternativeLocationCode.Length > 3)
            {
                vehLocDetails.LocationName = alternativeLocationCode;
                vehLocDetails.LocationAddress.AddressData.Add(alternativeLocationCode);
                return vehLocDetails;
            }

            // Placeholders are filled by position: 0 security token, 1 IPCC, 2 current local
            // timestamp, 3 and 4 the start and end dates as month-day, 5 location code, 6 vendor
            // code; the template and this argument order must agree.
            string messageHeaderTemplate = Resources.XMLQueriesStandard.CarLocationDetails;

            var createXMLRequest = string.Format(
               messageHeaderTemplate
               , GDSConnector.SecurityToken
               , GDSConnector.IPCC
               , DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")
               , newCar.StartDateTime.ToString("MM-dd"), newCar.EndDateTime.ToString("MM-dd")
               , locationOrAltCode
               , newCar.Vendor.Code
           );

            // The reply is read from the shared GDSCache.LastStructuredResponse right after this
            // send, so the two steps depend on no other structured entry being sent in between.
            GDSConnector.SendStructuredEntry(createXMLRequest);

            // Extract the values from the XML.
            var locationFromXML = GDSCache.LastStructuredResponse.RawResponse.Descendants(GDSCache.SNS2011 + "VehVendorAvail").FirstOrDefault();

            // Only the first VehVendorAvail in the reply is used; without one, the details keep
            // only what the name parse set.
            if (locationFromXML != null)
            {
                var locationDetails = locationFromXML.Element(GDSCache.SNS2011 + "LocationDetails");

                if (locationDetails != null)
                {
                    var address = locationDetails.Element(GDSCache.SNS2011 + "AddressInformation")?.Element(GDSCache.SNS2011 + "Address");

                    if (address != null)
                    {
                        var add = address.Element(GDSCache.SNS2011 + "AddressLine")?.Value;
                        var stNum = address.Element(GDSCache.SNS2011 + "StreetNmbr")?.Value;
                        var city = address.Element(GDSCache.SNS2011 + "CityName")?.Value;
                        var state = address.Element(GDSCache.SNS2011 + "StateProv")?.Attribute("StateCode")?.Value;
                        var country = address.Element(GDSCache.SNS2011 + "CountryCode")?.Value;
                        var postCode = address.Element(GDSCache.SNS2011 + "PostalCode")?.Value;

                        // Address parts are added in the order line, street number, city, state
                        // code, country, skipping empty values.
                        vehLocDetails.LocationAddress.Type = address.Attribute("Type")?.Value;

                        if (!string.IsNullOrEmpty(add))
                        {
                            vehLocDetails.LocationAddress.AddressData.Add(add);
                        }

                        if (!string.IsNullOrEmpty(stNum))
                        {
                            vehLocDetails.LocationAddress.AddressData.Add(stNum);
                        }

                        if (!string.IsNullOrEmpty(city))
                        {
                            vehLocDetails.LocationAddress.AddressData.Add(city);
                        }

                        if (!string.IsNullOrEmpty(state))
                        {
                            vehLocDetails.LocationAddress.AddressData.Add(state);
                        }

                        if (!string.IsNullOrEmpty(country))
                        {
                            vehLocDetails.LocationAddress.AddressData.Add(country);
                        }

                        if (!string.IsNullOrEmpty(postCode))
                        {
                            vehLocDetails.LocationAddress.PostCode = postCode;
                        }
                    }

                    var contactNumbers = locationDetails.Element(GDSCache.SNS2011 + "ContactNumbers");

                    if (contactNumbers != null)
                    {
                        // Only the first ContactNumber is read; its Phone, Fax and Emergency
                        // attributes may each come back null.
                        var contactNumber = contactNumbers.Element(GDSCache.SNS2011 + "ContactNumber");

                        vehLocDetails.LocationPhone = contactNumber?.Attribute("Phone")?.Value;
                        vehLocDetails.LocationFax = contactNumber?.Attribute("Fax")?.Value;
                        vehLocDetails.LocationEmergencyPhone = contactNumber?.Attribute("Emergency")?.Value;
                    }

                    var additionalInfo = locationDetails.Element(GDSCache.SNS2011 + "AdditionalInfo");

                    if (additionalInfo != null)
                    {
                        // The first make whose Type equals the car's type code supplies
                        // CarTypeExample; with no match CarTypeExample is left unchanged.
                        var makes = additionalInfo.Element(GDSCache.SNS2011 + "Makes");
                        var make = makes?.Elements(GDSCache.SNS2011 + "MakeModel")
                            .Where(m => m.Attribute("Type")?.Value == newCar.CarType.Code)
                            .FirstOrDefault();

                        if (make != null)
                        {
                            newCar.CarTypeExample = make.Attribute("Example")?.Value;
                        }

                        var shuttles = additionalInfo.Element(GDSCache.SNS2011 + "ShuttleInformation");
                        // Only the first Shuttle whose Information attribute is "P" is used; its
                        // Text lines are joined with single spaces, and a shuttle without text
                        // leaves the instructions unset.
                        var shuttle = shuttles?.Elements(GDSCache.SNS2011 + "Shuttle")
                            .Where(s => s.Attribute("Information")?.Value == "P")
                            .FirstOrDefault();

                        if (shuttle != null)
                        {
                            List<string> shuttleInstructions = new List<string>();

                            foreach (var text in shuttle.Elements(GDSCache.SNS2011 + "Text"))
                            {
                                shuttleInstructions.Add(text.Value);
                            }

                            if (shuttleInstructions.Any())
                            {
                                vehLocDetails.LocationPickUpInstructions = string.Join(" ", shuttleInstructions);
                            }
                        }
                    }

                    List<string> businessHours = new List<string>();

                    var operationTimes = locationDetails.Element(GDSCache.SNS2011 + "OperationSchedule")?.Element(GDSCache.SNS2011 + "OperationTimes");

                    // A missing OperationTimes yields an empty sequence, so BusinessHours stays
                    // unset.
                    foreach (var opTime in operationTimes?.Elements(GDSCache.SNS2011 + "OperationTime") ?? Enumerable.Empty<XElement>())
                    {
                        var businessHour = opTime.Attribute("DayOfWeek")?.Value;

                        // Open and Close are paired by equal RPH values 1 to 4; a pair missing
                        // either side, or numbered 5 or above, is skipped. E.g. DayOfWeek "Mon"
                        // with RPH 1 0800/1200 and RPH 2 1300/1800 gives "Mon 0800-1200
                        // 1300-1800".
                        for (int i = 1; i < 5; i++)
                        {
                            var start = opTime.Elements(GDSCache.SNS2011 + "Open")
                                .Where(o => o.Attribute("RPH")?.Value == i.ToString()).FirstOrDefault();

                            var end = opTime.Elements(GDSCache.SNS2011 + "Close")
                                .Where(o => o.Attribute("RPH")?.Value == i.ToString()).FirstOrDefault();

                            if (start != null && end != null)
                            {
                                businessHour = businessHour + " " + start.Value + "-" + end.Value;
                            }
                        }

                        businessHours.Add(businessHour);
                    }

                    if (businessHours.Any())
                    {
                        // One line per day, joined with Environment.NewLine.
                        vehLocDetails.BusinessHours = string.Join(Environment.NewLine, businessHours);
                    }
                }
            }

            return vehLocDetails;
        }

        /// <summary>
        /// Follows the same name-parse and long-code rules as
        /// GetAdditionalVehicleLocationInformation, but sends a vehicle policy request and reads a
        /// differently shaped reply. The request passes the main code and the category-plus-number
        /// code as separate values. It also sets newCar.CarTypeExample, so CarType and Vendor must
        /// be filled first.
        /// </summary>
        private CarLocationDetails GetVehiclePolicyInformation(Car newCar, string locationNameFromXML, string alternativeLocationCode)
        {
            CarLocationDetails vehLocDetails = new CarLocationDetails();

            var locationCode = alternativeLocationCode;
            var locOrAltCode = alternativeLocationCode;

            if (!string.IsNullOrEmpty(locationNameFromXML))
            {
                var carLocationMatch = Regex.Match(locationNameFromXML, ZENMETRAConfigHelper.RegExFromSOA("Sabre_CarLocationCodeAndName"));

                if (carLocationMatch.Success)
                {
                    vehLocDetails.LocationMainCode = carLocationMatch.Groups["LocMainCode"].Value;
                    vehLocDetails.LocationCategory = carLocationMatch.Groups["LocCategory"].Value;
                    // The number is left-padded to three characters, e.g. category "C" with number
                    // "7" gives "007" and locOrAltCode "C007", while LocationMainCode becomes the
                    // separate locationCode.
                    vehLocDetails.LocationNumber = carLocationMatch.Groups["LocNumber"].Value.PadLeft(3, '0');
                    vehLocDetails.LocationName = carLocationMatch.Groups["LocName"].Value;
                    locationCode = vehLocDetails.LocationMainCode;
                    locOrAltCode = vehLocDetails.LocationCategory + vehLocDetails.LocationNumber;
                }
                else
                {
                    vehLocDetails.LocationName = locationNameFromXML;
                    vehLocDetails.LocationAddress.AddressData.Add(locationNameFromXML);
                    return vehLocDetails;
                }
            }

            if (alternativeLocationCode.Length > 3)
            {
                vehLocDetails.LocationName = alternativeLocationCode;
                vehLocDetails.LocationAddress.AddressData.Add(alternativeLocationCode);
                return vehLocDetails;
            }

            // Placeholders: 0 token, 1 IPCC, 2 current local timestamp, 3 main location code, 4
            // category-plus-number code, 5 vendor code; with no parsed name, 3 and 4 are both the
            // alternative code.
            string messageHeaderTemplate = Resources.XMLQueriesStandard.CarVehiclePolicy;

            var createXMLRequest = string.Format(
               messageHeaderTemplate
               , GDSConnector.SecurityToken
               , GDSConnector.IPCC
               , DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), locationCode, locOrAltCode
               , newCar.Vendor.Code);

            GDSConnector.SendStructuredEntry(createXMLRequest);

            // Extract the values from the XML.
            var locationFromXML = GDSCache.LastStructuredResponse.RawResponse.Descendants(GDSCache.SNSGetVehPolicyV1 + "VehPolicyInfo").FirstOrDefault();

            // Only the first VehPolicyInfo in the shared last response is read; without one, only
            // the name-parse fields are returned.
            if (locationFromXML != null)
            {
                var locationInfo = locationFromXML.Element(GDSCache.SNSGetVehPolicyV1 + "LocationInfos")?
                    .Element(GDSCache.SNSGetVehPolicyV1 + "LocationInfo");

                if (locationInfo != null)
                {
                    var address = locationInfo.Element(GDSCache.SNSGetVehPolicyV1 + "Address");

                    if (address != null)
                    {
                        var add1 = address.Element(GDSCache.SNSGetVehPolicyV1 + "AddressLine1")?.Value;
                        var add2 = address.Element(GDSCache.SNSGetVehPolicyV1 + "AddressLine2")?.Value;
                        var city = address.Element(GDSCache.SNSGetVehPolicyV1 + "CityName")?.Value;
                        var state = address.Element(GDSCache.SNSGetVehPolicyV1 + "StateProv")?.Attribute("StateCode")?.Value;
                        var postCode = address.Element(GDSCache.SNSGetVehPolicyV1 + "PostalCode")?.Value;
                        // Country comes from the Code attribute of CountryName and state from the
                        // StateCode attribute, not from element text.
                        var country = address.Element(GDSCache.SNSGetVehPolicyV1 + "CountryName")?.Attribute("Code")?.Value;

                        vehLocDetails.LocationAddress.Type = address.Attribute("AddressType")?.Value;

                        if (!string.IsNullOrEmpty(add1))
                        {
                            vehLocDetails.LocationAddress.AddressData.Add(add1);
                        }

                        if (!string.IsNullOrEmpty(add2))
                        {
                            vehLocDetails.LocationAddress.AddressData.Add(add2);
                        }

                        if (!string.IsNullOrEmpty(city))
                        {
                            vehLocDetails.LocationAddress.AddressData.Add(city);
                        }

                        if (!string.IsNullOrEmpty(state))
                        {
                            vehLocDetails.LocationAddress.AddressData.Add(state);
                        }

                        if (!string.IsNullOrEmpty(country))
                        {
                            vehLocDetails.LocationAddress.AddressData.Add(country);
                        }

                        if (!string.IsNullOrEmpty(postCode))
                        {
                            vehLocDetails.LocationAddress.PostCode = postCode;
                        }
                    }
                }

                // Contact is a child of VehPolicyInfo, not of LocationInfo, so phone numbers are
                // filled even when LocationInfo is absent.
                var contact = locationFromXML.Element(GDSCache.SNSGetVehPolicyV1 + "Contact");

                if (contact != null)
                {
                    vehLocDetails.LocationPhone = contact.Attribute("Phone")?.Value;
                    vehLocDetails.LocationEmergencyPhone = contact.Attribute("Emergency")?.Value;
                    vehLocDetails.LocationFax = contact.Attribute("Fax")?.Value;
                }

                var vehicles = locationFromXML.Element(GDSCache.SNSGetVehPolicyV1 + "Vehicles");

                if (vehicles != null)
                {
                    // Searches every Vehicle in every VehicleGroup and takes the first whose
                    // VehType equals the car type code.
                    var vehicle = vehicles.Elements(GDSCache.SNSGetVehPolicyV1 + "VehicleGroup")
                        ?.Elements(GDSCache.SNSGetVehPolicyV1 + "Vehicle")
                        .Where(v => v.Attribute("VehType")?.Value == newCar.CarType.Code)
                        .FirstOrDefault();

                    if (vehicle != null)
                    {
                        newCar.CarTypeExample = vehicle.Attribute("VehMakeModel")?.Value;
                    }
                }

                // Only FreeText of Type "LPU" is used, with line feeds turned into spaces.
                var shuttle = locationFromXML.Elements(GDSCache.SNSGetVehPolicyV1 + "ShuttleInfo")
                    ?.Elements(GDSCache.SNSGetVehPolicyV1 + "FreeTexts")?.Elements(GDSCache.SNSGetVehPolicyV1 + "FreeText")
                    .Where(ft => ft.Attribute("Type")?.Value == "LPU")
                    .FirstOrDefault();

                if (shuttle != null)
                {
                    vehLocDetails.LocationPickUpInstructions = shuttle.Value.Replace("\n", " ");
                }

                List<string> businessHours = new List<string>();

                var opSchedules = locationFromXML.Elements(GDSCache.SNSGetVehPolicyV1 + "OperationSchedules")?
                    .Elements(GDSCache.SNSGetVehPolicyV1 + "OperationSchedule")?
                    .Elements(GDSCache.SNSGetVehPolicyV1 + "OperationTimes");

                // Each OperationTimes element gives one line: its DayOfTheWeek followed by every
                // OperationTime range, where a missing Start reads as 00:00 and a missing End as
                // 23:59; a day with no ranges gets " Closed". E.g. "Sat" with one range lacking
                // End and "Sun" with none give "Sat 09:00-23:59" and "Sun Closed".
                foreach (var opSchedule in opSchedules)
                {
                    var businessHour = opSchedule.Attribute("DayOfTheWeek")?.Value;

                    var times = opSchedule.Elements(GDSCache.SNSGetVehPolicyV1 + "OperationTime");

                    if (times.Any())
                    {
                        foreach (var time in times)
                        {
                            var start = time.Attribute("Start")?.Value ?? "00:00";
                            var end = time.Attribute("End")?.Value ?? "23:59";

                            businessHour = businessHour + " " + start + "-" + end;
                        }
                    }
                    else
                    {
                        businessHour += " Closed";
                    }

                    businessHours.Add(businessHour);
                }

                if (businessHours.Any())
                {
                    vehLocDetails.BusinessHours = string.Join(Environment.NewLine, businessHours);
                }
            }

            return vehLocDetails;
        }
    }
}
