/*
 * Reads the offers stored on the cached booking record and turns them into Offer models, each
 * holding its offer infos, flights, hotels, cars and priced quotations. OffersExist checks the
 * cached booking header first, and GetOffers only then sends a display-trip query. The reply is
 * read back from GDSCache. A single flag, GDSConnector.WebServicesModeOn, picks between two reply
 * shapes. In web services mode, names are PascalCase and most scalars are attributes. In the other
 * mode, names are camelCase and the same scalars are child elements. Every private parser checks
 * that flag again, so it must not change during one GetOffers call.
 */
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Offers;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Offers;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using GDSJSONQueries = Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Resources.JSONQueriesStandard;
using GDSXMLQueries = Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Resources.XMLQueriesStandard;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.Offers
{
    /// <summary>
    /// Has no fields of its own: all input comes from GDSConnector's mode flag and the replies held
    /// in GDSCache, so results depend on what was last sent and cached.
    /// </summary>
    public class OfferTransactions : IOfferTransactions
    {
        #region Interface implementations

        /// <summary>
        /// Gives true when any status information under any header tag of the cached booking record
        /// carries the indicator "OFR". It reads the cache only and sends no query.
        /// </summary>
        public bool OffersExist()
        {
            // Descendants searches at any depth. The Any call stops at the first header whose
            // indicator equals "OFR", so one marked header is enough.
            return GDSCache.GDSPNR.Descendants("pnrHeaderTag").Descendants("statusInformation")
                .Any(pht => pht.Element("indicator").Value == "OFR");
        }

        /// <summary>
        /// Gives an empty list, and sends no query, when the cached booking record has no offer
        /// marker. Otherwise it fetches the trip in the active mode and gives the offers sorted by
        /// creation time.
        /// </summary>
        public List<Offer> GetOffers()
        {
            List<Offer> offers = new List<Offer>();

            if (OffersExist())
            {
                // Web services replies use a different element layout, so that mode is handed
                // whole to GetOffers_WS. This branch only covers the structured query whose reply
                // is read as lower-case XML elements.
                if (GDSConnector.WebServicesModeOn)
                {
                    offers = GetOffers_WS();
                }
                else
                {
                    // The send must come before the loop, since the loop reads
                    // GDSCache.LastStructuredResponse, which holds the reply to this entry.
                    GDSConnector.SendStructuredEntry(GDSJSONQueries.DisplayTrip);

                    // Only the first step uses Descendants. Every later step uses Elements, so
                    // offers are found only at exactly response/model/success/trip/offers/offer
                    // below a response element.
                    foreach (XElement offerElement in GDSCache.LastStructuredResponse.RawResponse
                                                              .Descendants("response").Elements("model")
                                                              .Elements("success").Elements("trip")
                                                              .Elements("offers").Elements("offer"))
                    {
                        // The null-conditional leaves offerID null when the offer has no id
                        // element. That null is kept in the model, and the regex step below is
                        // skipped.
                        string offerID = offerElement.Element("id")?.Value;

                        // OfferNumber stays an empty string unless an ID exists and the configured
                        // pattern matches it. The value is then taken from the pattern's named
                        // group "Number".
                        string offerNumber = string.Empty;
                        if (!string.IsNullOrEmpty(offerID))
                        {
                            Match match = Regex.Match(offerID, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_OffersOfferNum"));
                            if (match.Success)
                            {
                                offerNumber = match.Groups["Number"].Value;
                            }
                        }

                        // Each offer part below is built by a parser that checks the mode flag
                        // itself. In this branch the flag is off, so the parsers read camelCase
                        // element names.
                        Offer offer = new Offer() { OfferID = offerID, OfferNumber = offerNumber };
                        offer.OfferInfos = GetOfferInfo(offerElement);

                        List<Flight> flights = GetOfferFlights(offerElement);
                        // Flights, hotels and cars are only set when at least one item was parsed.
                        // With none, the property keeps whatever value a new Offer starts with,
                        // rather than an empty list.
                        if (flights.Any()) { offer.Flights = flights; }

                        List<Hotel> hotels = GetOfferHotels(offerElement);
                        if (hotels.Any()) { offer.Hotels = hotels; }

                        List<Car> cars = GetOfferCars(offerElement);
                        if (cars.Any()) { offer.Cars = cars; }

                        // Quotations are always set, even to an empty list, unlike the product
                        // lists above.
                        offer.Quotations = GetOfferQuotations(offerElement);

                        offers.Add(offer);
                    }
                }
            }

            // Both mode paths gather offers unsorted, so sorting here covers both. The key is the
            // creation time of the first offer info. An offer with no offer info gets a null key,
            // which the default comparer puts before all non-null keys. OrderBy is stable, so
            // equal keys keep their reply order.
            offers = offers.OrderBy(offer => offer.OfferInfos.FirstOrDefault()?.CreationDateTime).ToList();

            return offers;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Builds one OfferInfo for each offer-info child of the offer, in document order. It gives
        /// an empty list when there are none. Missing parts leave the matching property null, or
        /// whatever the converter returns for null.
        /// </summary>
        private List<OfferInfo> GetOfferInfo(XElement offerElement)
        {
            List<OfferInfo> offerInfos = new List<OfferInfo>();

            // The element name differs only in case between modes ("OfferInfo" vs "offerInfo").
            // Elements matches names exactly, so the wrong case would find nothing.
            string offerInfoKey = GDSConnector.WebServicesModeOn ? "OfferInfo" : "offerInfo";
            var offerInfoElements = offerElement.Elements(offerInfoKey);

            foreach (XElement offerInfoElement in offerInfoElements)
            {
                OfferInfo offerInfo = new OfferInfo();

                // In web services mode the office and status are attributes of the offer info
                // itself, and the type sits on creationChannel. The other mode keeps the office
                // under creation and gives type and status as child elements.
                if (GDSConnector.WebServicesModeOn)
                {
                    offerInfo.CreationDateTime = DateTimeConverter.ConvertHostFormat(offerInfoElement.Element("creation")?
                                                .Attribute("dateTime")?.Value);
                    offerInfo.CreationOffice = offerInfoElement.Attribute("ownerOffice")?.Value;
                    offerInfo.OfferType = offerInfoElement.Element("creationChannel")?.Attribute("type")?.Value;
                    offerInfo.Status = offerInfoElement.Attribute("status")?.Value;
                    offerInfo.ValidityEnd = DateTimeConverter.ConvertHostFormat(offerInfoElement.Element("validity")?
                                                .Attribute("endDateTime")?.Value);
                }
                else
                {
                    // Same fields as the branch above, but each value is the text of a nested
                    // element rather than an attribute.
                    offerInfo.CreationDateTime = DateTimeConverter.ConvertHostFormat(offerInfoElement.Element("creation")?
                                                .Element("dateTime")?.Value);
                    offerInfo.CreationOffice = offerInfoElement.Element("creation")?.Element("office")?.Value;
                    offerInfo.OfferType = offerInfoElement.Element("offerType")?.Value;
                    offerInfo.Status = offerInfoElement.Element("status")?.Value;
                    offerInfo.ValidityEnd = DateTimeConverter.ConvertHostFormat(offerInfoElement.Element("validity")?
                                                .Element("endDateTime")?.Value);
                }

                offerInfos.Add(offerInfo);
            }

            return offerInfos;
        }

        /// <summary>
        /// Parses the offer's air products into Flight models and gives them ordered by start date
        /// and time. It gives an empty list when the offer has no air product with child elements.
        /// </summary>
        private List<Flight> GetOfferFlights(XElement offerElement)
        {
            List<Flight> offerFlights = new List<Flight>();

            string productKey = GDSConnector.WebServicesModeOn ? "Product" : "product";
            string airKey = GDSConnector.WebServicesModeOn ? "Air" : "air";

            // Air elements with no children are dropped. An empty air placeholder under a product
            // therefore creates no Flight, even if it has attributes.
            IEnumerable<XElement> airElements = offerElement.Elements(productKey).Elements(airKey)
                                                            .Where(a => a.HasElements);

            foreach (XElement airElement in airElements)
            {
                Flight offerFlight = new Flight()
                {
                    EndPoint = airElement.Element("end")?.Element("locationCode")?.Value,
                    StartPoint = airElement.Element("start")?.Element("locationCode")?.Value
                };

                // The duration text is split by a pattern read from configuration. Its optional
                // groups NumDays, NumHours and NumMin become the days, hours and minutes of the
                // journey time.
                string duration = airElement.Element("duration")?.Value;
                if (!string.IsNullOrEmpty(duration))
                {
                    Match match = Regex.Match(duration, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_OffersDuration"));
                    if (match.Success)
                    {
                        // A group that took no part in the match counts as "0". For example, a
                        // match giving NumHours 2 and NumMin 30 but no NumDays yields TimeSpan(0,
                        // 2, 30, 0), which is two and a half hours.
                        string numDays = match.Groups["NumDays"].Success ? match.Groups["NumDays"].Value : "0";
                        string numHours = match.Groups["NumHours"].Success ? match.Groups["NumHours"].Value : "0";
                        string numMin = match.Groups["NumMin"].Success ? match.Groups["NumMin"].Value : "0";

                        // When the duration is missing, empty or does not match,
                        // TotalJourneyFlightTime is left unset. Convert.ToInt32 throws if a
                        // matched group holds non-digit text.
                        offerFlight.TotalJourneyFlightTime = new TimeSpan(Convert.ToInt32(numDays), Convert.ToInt32(numHours), Convert.ToInt32(numMin), 0);
                    }
                }

                // Both branches parse flight dates with the exact pattern "yyyy-MM-ddTHH:mm:ss",
                // so a date with seconds missing or a zone suffix may not convert.
                if (GDSConnector.WebServicesModeOn)
                {
                    offerFlight.BookingClass = airElement.Attribute("bkgClass")?.Value;
                    offerFlight.EndDateTime = DateTimeConverter.ConvertSpecificFormat(airElement.Element("end")?.Attribute("dateTime")?.Value, "yyyy-MM-ddTHH:mm:ss");
                    // When nip is absent the seat count defaults to 1. A present but non-numeric
                    // value makes Convert.ToInt32 throw, which ends the whole GetOffers call.
                    offerFlight.NumberOfSeatsHeld = Convert.ToInt32(airElement.Attribute("nip")?.Value ?? "1");
                    offerFlight.FlightNumber = airElement.Element("identifier")?.Value;
                    offerFlight.StartDateTime = DateTimeConverter.ConvertSpecificFormat(airElement.Element("start")?.Attribute("dateTime")?.Value, "yyyy-MM-ddTHH:mm:ss");
                    offerFlight.Vendor = new Vendor()
                    {
                        Code = airElement.Element("serviceProvider")?.Attribute("code")?.Value,
                        Name = airElement.Element("serviceProvider")?.Attribute("name")?.Value
                    };
                }
                else
                {
                    offerFlight.BookingClass = airElement.Element("bkgClass")?.Value;
                    offerFlight.EndDateTime = DateTimeConverter.ConvertSpecificFormat(airElement.Element("end")?.Element("dateTime")?.Value, "yyyy-MM-ddTHH:mm:ss");
                    offerFlight.NumberOfSeatsHeld = Convert.ToInt32(airElement.Element("nip")?.Value ?? "1");
                    // In this mode the flight number sits in a value child of identifier. In web
                    // services mode it is the text of identifier itself.
                    offerFlight.FlightNumber = airElement.Element("identifier")?.Element("value")?.Value;
                    offerFlight.StartDateTime = DateTimeConverter.ConvertSpecificFormat(airElement.Element("start")?.Element("dateTime")?.Value, "yyyy-MM-ddTHH:mm:ss");
                    offerFlight.Vendor = new Vendor()
                    {
                        Code = airElement.Element("serviceProvider")?.Element("code")?.Value,
                        Name = airElement.Element("serviceProvider")?.Element("name")?.Value
                    };
                }

                offerFlights.Add(offerFlight);
            }

            // Orders flights by StartDateTime, earliest first. The delegate gives 0 when neither
            // comparison holds. List.Sort is not stable, so flights with equal start times may not
            // keep their reply order.
            offerFlights.Sort(delegate (Flight a, Flight b)
            {
                if (a.StartDateTime < b.StartDateTime) return -1;
                else if (a.StartDateTime > b.StartDateTime) return 1;
                else return 0;
            });

            return offerFlights;
        }

        /// <summary>
        /// Parses the offer's hotel products into Hotel models, in reply order and without sorting.
        /// Hotel elements with no children are skipped, as for flights.
        /// </summary>
        private List<Hotel> GetOfferHotels(XElement offerElement)
        {
            List<Hotel> offerHotels = new List<Hotel>();

            string productKey = GDSConnector.WebServicesModeOn ? "Product" : "product";
            string hotelKey = GDSConnector.WebServicesModeOn ? "Hotel" : "hotel";

            IEnumerable<XElement> hotelElements = offerElement.Elements(productKey).Elements(hotelKey)
                                                              .Where(h => h.HasElements);

            foreach (var hotelElement in hotelElements)
            {
                // Only a start location is read, because a hotel stay is at a single place, so no
                // EndPoint is set.
                Hotel offerHotel = new Hotel()
                {
                    StartPoint = hotelElement.Element("start")?.Element("locationCode")?.Value
                };

                if (GDSConnector.WebServicesModeOn)
                {
                    // In web services mode the rate code and description are attributes of rate.
                    // The booking class fills RoomRateCode, and the cancel policies are taken as
                    // one attribute string.
                    offerHotel.RoomBedType = hotelElement.Element("rate")?.Attribute("code")?.Value;
                    offerHotel.RoomBedTypeDecoded = hotelElement.Element("rate")?.Attribute("description")?.Value;
                    offerHotel.RoomRateCode = hotelElement.Attribute("bkgClass")?.Value;
                    offerHotel.RoomCancellationInformation = hotelElement.Attribute("cancelPolicies")?.Value;
                    offerHotel.Vendor = new Vendor
                    {
                        Code = hotelElement.Element("chain")?.Attribute("code")?.Value,
                        Type = Vendor.VendorType.Hotel
                    };
                    offerHotel.ConfirmationNumber = hotelElement.Attribute("confirmNbr")?.Value;
                    // Hotel dates use the date-only pattern "yyyy-MM-dd", unlike the full
                    // timestamp used for flights and cars.
                    offerHotel.EndDateTime = DateTimeConverter.ConvertSpecificFormat(hotelElement.Element("end")?.Attribute("dateTime")?.Value, "yyyy-MM-dd");
                    // The occupant attribute is read as upper-case "NIP" here, while the other
                    // branch reads a lower-case nip element. When it is missing, the count
                    // defaults to 1.
                    offerHotel.NumberOfOccupants = Convert.ToInt32(hotelElement.Attribute("NIP")?.Value ?? "1");
                    offerHotel.PropertyNumber = hotelElement.Element("serviceProvider")?.Attribute("code")?.Value;
                    offerHotel.Name = hotelElement.Element("serviceProvider")?.Attribute("name")?.Value;
                    offerHotel.StartDateTime = DateTimeConverter.ConvertSpecificFormat(hotelElement.Element("start")?.Attribute("dateTime")?.Value, "yyyy-MM-dd");
                }
                else
                {
                    offerHotel.RoomBedType = hotelElement.Element("rate")?.Element("code")?.Value;
                    offerHotel.RoomBedTypeDecoded = hotelElement.Element("rate")?.Element("description")?.Value;
                    offerHotel.RoomRateCode = hotelElement.Element("bkgClass")?.Value;
                    offerHotel.RoomCancellationInformation = hotelElement.Element("cancelPolicies")?.Value;
                    offerHotel.Vendor = new Vendor
                    {
                        Code = hotelElement.Element("chain")?.Element("code")?.Value,
                        Type = Vendor.VendorType.Hotel
                    };
                    offerHotel.ConfirmationNumber = hotelElement.Element("confirmNbr")?.Value;
                    offerHotel.EndDateTime = DateTimeConverter.ConvertSpecificFormat(hotelElement.Element("end")?.Element("dateTime")?.Value, "yyyy-MM-dd");
                    offerHotel.NumberOfOccupants = Convert.ToInt32(hotelElement.Element("nip")?.Value ?? "1");
                    offerHotel.PropertyNumber = hotelElement.Element("serviceProvider")?.Element("code")?.Value;
                    offerHotel.Name = hotelElement.Element("serviceProvider")?.Element("name")?.Value;
                    offerHotel.StartDateTime = DateTimeConverter.ConvertSpecificFormat(hotelElement.Element("start")?.Element("dateTime")?.Value, "yyyy-MM-dd");
                }

                offerHotels.Add(offerHotel);
            }

            return offerHotels;
        }

        /// <summary>
        /// Parses the offer's car products into Car models, in reply order and without sorting,
        /// skipping car elements with no children. Each car gets a rental-type vendor.
        /// </summary>
        private List<Car> GetOfferCars(XElement offerElement)
        {
            List<Car> offerCars = new List<Car> { };

            string productKey = GDSConnector.WebServicesModeOn ? "Product" : "product";
            string carKey = GDSConnector.WebServicesModeOn ? "Car" : "car";

            // The mode-dependent product and car keys work as in GetOfferFlights. If either has
            // the wrong case, no car is found and the caller leaves Cars unset.
            IEnumerable<XElement> carElements = offerElement.Elements(productKey).Elements(carKey)
                                                            .Where(c => c.HasElements);

            foreach (XElement carElement in carElements)
            {
                Car offerCar = new Car
                {
                    EndPoint = carElement.Element("end")?.Element("locationCode")?.Value,
                    StartPoint = carElement.Element("start")?.Element("locationCode")?.Value
                };

                if (GDSConnector.WebServicesModeOn)
                {
                    // Rate category and code both come from conditions/rate: as attributes in web
                    // services mode, or as child elements below.
                    offerCar.RateCategoryCode = carElement.Element("conditions")?.Element("rate")?.Attribute("category")?.Value;
                    offerCar.RateCode = carElement.Element("conditions")?.Element("rate")?.Attribute("code")?.Value;
                    offerCar.EndDateTime = DateTimeConverter.ConvertSpecificFormat(carElement.Element("end")?.Attribute("dateTime")?.Value, "yyyy-MM-ddTHH:mm:ss");
                    // NIP fills NumberOfCars, defaulting to 1 when absent. Non-numeric text throws
                    // from Convert.ToInt32.
                    offerCar.NumberOfCars = Convert.ToInt32(carElement.Attribute("NIP")?.Value ?? "1");
                    offerCar.Vendor = new Vendor()
                    {
                        Code = carElement.Element("serviceProvider")?.Attribute("code")?.Value,
                        Name = carElement.Element("serviceProvider")?.Attribute("name")?.Value,
                        Type = Vendor.VendorType.Rental
                    };
                    offerCar.StartDateTime = DateTimeConverter.ConvertSpecificFormat(carElement.Element("start")?.Attribute("dateTime")?.Value, "yyyy-MM-ddTHH:mm:ss");
                    // Only the vehicle code is copied into CarType, and it may be null when no
                    // vehicle element exists.
                    offerCar.CarType = new CarType()
                    {
                        Code = carElement.Element("vehicle")?.Attribute("code")?.Value
                    };
                }
                else
                {
                    offerCar.RateCategoryCode = carElement.Element("conditions")?.Element("rate")?.Element("category")?.Value;
                    offerCar.RateCode = carElement.Element("conditions")?.Element("rate")?.Element("code")?.Value;
                    offerCar.EndDateTime = DateTimeConverter.ConvertSpecificFormat(carElement.Element("end")?.Element("dateTime")?.Value, "yyyy-MM-ddTHH:mm:ss");
                    offerCar.NumberOfCars = Convert.ToInt32(carElement.Element("nip")?.Value ?? "1");
                    offerCar.Vendor = new Vendor()
                    {
                        Code = carElement.Element("serviceProvider")?.Element("code")?.Value,
                        Name = carElement.Element("serviceProvider")?.Element("name")?.Value,
                        Type = Vendor.VendorType.Rental
                    };
                    offerCar.StartDateTime = DateTimeConverter.ConvertSpecificFormat(carElement.Element("start")?.Element("dateTime")?.Value, "yyyy-MM-ddTHH:mm:ss");
                    offerCar.CarType = new CarType()
                    {
                        Code = carElement.Element("vehicle")?.Element("code")?.Value
                    };
                }

                offerCars.Add(offerCar);
            }

            return offerCars;
        }

        /// <summary>
        /// Builds one OfferQuotation for each quotation child of the offer, with its prices and
        /// pricing infos. It gives an empty list when the offer has none.
        /// </summary>
        private List<OfferQuotation> GetOfferQuotations(XElement offerElement)
        {
            List<OfferQuotation> offerQuotations = new List<OfferQuotation>();

            // The two branches differ only in element case and in where scalars live: attributes
            // in web services mode, child elements otherwise. QuotationType is the one field that
            // is element text here but a nested value element in the other branch.
            if (GDSConnector.WebServicesModeOn)
            {
                var quoteElements = offerElement.Elements("Quotation");

                foreach(var quoteElement in quoteElements)
                {
                    OfferQuotation offerQuote = new OfferQuotation()
                    {
                        QuoteID = quoteElement.Attribute("ID")?.Value,
                        QuoteRefID = quoteElement.Attribute("RefIDs")?.Value,
                        PaxType = quoteElement.Attribute("PassengerType")?.Value,
                        QuoteType = quoteElement.Element("QuotationType")?.Value,
                        QuoteTypeDescription = quoteElement.Element("QuotationType")?.Attribute("Description")?.Value
                    };

                    // Every price child of the quotation is parsed by GetPriceCommon and appended
                    // to the quotation's Prices collection, in reply order.
                    var priceElements = quoteElement.Elements("Price");

                    foreach(var priceElement in priceElements)
                    {
                        OfferPrice offerPrice = GetPriceCommon(priceElement);
                        offerQuote.Prices.Add(offerPrice);
                    }

                    // Pricing infos are read from the same quotation element, and the list
                    // replaces the PricingInfos property.
                    offerQuote.PricingInfos = GetPriceInfos(quoteElement);
                    offerQuotations.Add(offerQuote);
                }
            }
            else
            {
                // Structured-mode quotations use lower-case "quotation" and "price" names. The ID,
                // reference IDs and passenger type are child elements here.
                var quoteElements = offerElement.Elements("quotation");

                foreach (var quoteElement in quoteElements)
                {
                    OfferQuotation offerQuote = new OfferQuotation()
                    {
                        QuoteID = quoteElement.Element("id")?.Value,
                        QuoteRefID = quoteElement.Element("refIDs")?.Value,
                        PaxType = quoteElement.Element("passengerType")?.Value,
                        QuoteType = quoteElement.Element("quotationType")?.Element("value")?.Value,
                        QuoteTypeDescription = quoteElement.Element("quotationType")?.Element("description")?.Value
                    };

                    var priceElements = quoteElement.Elements("price");

                    foreach (var priceElement in priceElements)
                    {
                        OfferPrice offerPrice = GetPriceCommon(priceElement);
                        offerQuote.Prices.Add(offerPrice);
                    }

                    offerQuote.PricingInfos = GetPriceInfos(quoteElement);
                    offerQuotations.Add(offerQuote);
                }
            }

            return offerQuotations;
        }

        /// <summary>
        /// Builds one OfferQuotationPriceInfo for each pricing-info child of the given quotation,
        /// reading number, type, state, class of service, fare basis parts and loyalty program. It
        /// gives an empty list when there are none.
        /// </summary>
        private List<OfferQuotationPriceInfo> GetPriceInfos(XElement quotationElement)
        {
            List<OfferQuotationPriceInfo> priceInfos = new List<OfferQuotationPriceInfo>();

            // In web services mode, Number, ClassOfService and LoyaltyProgram are element text,
            // while Type, State and the fare basis parts are attributes.
            if (GDSConnector.WebServicesModeOn)
            {
                var priceInfoElements = quotationElement.Elements("PricingInfo");

                foreach (var priceInfoElement in priceInfoElements)
                {
                    OfferQuotationPriceInfo priceInfo = new OfferQuotationPriceInfo()
                    {
                        PriceInfoNumber = priceInfoElement.Element("Number")?.Value,
                        PriceInfoType = priceInfoElement.Attribute("Type")?.Value,
                        PriceInfoState = priceInfoElement.Attribute("State")?.Value,
                        ClassOfService = priceInfoElement.Element("ClassOfService")?.Value,
                        FareBasisCode = priceInfoElement.Element("FareBasis")?.Attribute("FareBasisCode")?.Value,
                        FareBasisPrimaryCode = priceInfoElement.Element("FareBasis")?.Attribute("PrimaryCode")?.Value,
                        FareBasisTicketDesignator = priceInfoElement.Element("FareBasis")?.Attribute("TicketDesignator")?.Value,
                        LoyaltyProgram = priceInfoElement.Element("LoyaltyProgram")?.Value
                    };

                    priceInfos.Add(priceInfo);
                }
            }
            else
            {
                // In this mode every field is a camelCase child element, and the three fare basis
                // parts are nested under fareBasis.
                var priceInfoElements = quotationElement.Elements("pricingInfo");
                foreach (var priceInfoElement in priceInfoElements)
                {
                    OfferQuotationPriceInfo priceInfo = new OfferQuotationPriceInfo()
                    {
                        PriceInfoNumber = priceInfoElement.Element("number")?.Value,
                        PriceInfoType = priceInfoElement.Element("type")?.Value,
                        PriceInfoState = priceInfoElement.Element("state")?.Value,
                        ClassOfService = priceInfoElement.Element("classOfService")?.Value,
                        FareBasisCode = priceInfoElement.Element("fareBasis")?.Element("fareBasisCode")?.Value,
                        FareBasisPrimaryCode = priceInfoElement.Element("fareBasis")?.Element("primaryCode")?.Value,
                        FareBasisTicketDesignator = priceInfoElement.Element("fareBasis")?.Element("ticketDesignator")?.Value,
                        LoyaltyProgram = priceInfoElement.Element("loyaltyProgram")?.Value
                    };

                    priceInfos.Add(priceInfo);
                }
            }

            return priceInfos;
        }

        /// <summary>
        /// Maps one price element to an OfferPrice. The same shape carries both plain amounts and
        /// tax details, so tax fields stay null for non-tax prices.
        /// </summary>
        private OfferPrice GetPriceCommon(XElement priceElement)
        {
            if (GDSConnector.WebServicesModeOn)
            {
                // Money gets the raw amount, currency code and decimal-place strings without
                // parsing here, plus a false flag. Any of the three may be null when its attribute
                // is absent.
                var offerPrice = new OfferPrice()
                {
                    IDCode = priceElement.Attribute("IDCode")?.Value,
                    Amount = new Money(priceElement.Attribute("Amount")?.Value, priceElement.Attribute("CurrencyCode")?.Value, priceElement.Attribute("DecimalPlaces")?.Value, false),
                    CurrencyType = priceElement.Attribute("CurrencyType")?.Value,
                    MiscValue = priceElement.Attribute("MiscValue")?.Value,
                    PriceType = priceElement.Attribute("Type")?.Value,
                    Description = priceElement.Attribute("Description")?.Value,
                    TaxIndicator = priceElement.Attribute("Indicator")?.Value,
                    TaxIsExempted = priceElement.Attribute("IsExempted") != null ? priceElement.Attribute("IsExempted").Value == "Y" : false,
                    TaxISOCode = priceElement.Attribute("IsoCode")?.Value,
                    TaxNatureCode = priceElement.Attribute("NatureCode")?.Value,
                    TaxRate = priceElement.Attribute("Rate")?.Value,
                    Airport = priceElement.Attribute("Airport")?.Value,
                    Bound = priceElement.Attribute("Bound")?.Value
                };

                return offerPrice;
            }
            else
            {
                // Same mapping from camelCase child elements. TaxIsExempted is true only when
                // isExempted holds exactly "Y", and false when it is absent or has any other text,
                // including "y".
                var offerPrice = new OfferPrice()
                {
                    IDCode = priceElement.Element("idCode")?.Value,
                    Amount = new Money(priceElement.Element("amount")?.Value, priceElement.Element("currencyCode")?.Value, priceElement.Element("decimalPlaces")?.Value, false),
                    CurrencyType = priceElement.Element("currencyType")?.Value,
                    MiscValue = priceElement.Element("miscValue")?.Value,
                    PriceType = priceElement.Element("type")?.Value,
                    Description = priceElement.Element("description")?.Value,
                    TaxIndicator = priceElement.Element("indicator")?.Value,
                    TaxIsExempted = priceElement.Element("isExempted") != null ? priceElement.Element("isExempted").Value == "Y" : false,
                    TaxISOCode = priceElement.Element("isoCode")?.Value,
                    TaxNatureCode = priceElement.Element("natureCode")?.Value,
                    TaxRate = priceElement.Element("rate")?.Value,
                    Airport = priceElement.Element("airport")?.Value,
                    Bound = priceElement.Element("bound")?.Value
                };

                return offerPrice;
            }
        }

        #region WebServices methods

        /// <summary>
        /// Web services version of the offer loop in GetOffers. It sends the XML display-trip query
        /// and gives the offers unsorted, since GetOffers sorts them.
        /// </summary>
        private List<Offer> GetOffers_WS()
        {
            List<Offer> offers = new List<Offer> { };

            // The send must come first, because the loop below reads the reply from
            // GDSCache.LastStructuredResponse.
            GDSConnector.SendStructuredEntry(GDSXMLQueries.DisplayTrip);

            // Descendants is used for both AMA_TTR_DisplayTripRS and Success, so Success may sit
            // at any depth. Trip, Offers and Offer must each be direct children.
            foreach (XElement offerElement in
                                        GDSCache.LastStructuredResponse.RawResponse.Descendants("AMA_TTR_DisplayTripRS")
                                        .Descendants("Success").Elements("Trip")
                                        .Elements("Offers").Elements("Offer"))
            {
                // Here the offer ID is an attribute of Offer rather than a child element. The same
                // configured pattern then extracts the offer number, which stays empty when there
                // is no match.
                string offerID = offerElement.Attribute("ID")?.Value;

                string offerNumber = string.Empty;
                if (!string.IsNullOrEmpty(offerID))
                {
                    Match match = Regex.Match(offerID, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_OffersOfferNum"));
                    if (match.Success)
                    {
                        offerNumber = match.Groups["Number"].Value;
                    }
                }

                Offer offer = new Offer() { OfferID = offerID, OfferNumber = offerNumber };
                // The parsers below see WebServicesModeOn as true and so read PascalCase names and
                // attributes, matching this reply's layout.
                offer.OfferInfos = GetOfferInfo(offerElement);

                List<Flight> flights = GetOfferFlights(offerElement);
                if (flights.Any()) { offer.Flights = flights; }

                List<Hotel> hotels = GetOfferHotels(offerElement);
                if (hotels.Any()) { offer.Hotels = hotels; }

                List<Car> cars = GetOfferCars(offerElement);
                if (cars.Any()) { offer.Cars = cars; }

                offer.Quotations = GetOfferQuotations(offerElement);

                offers.Add(offer);
            }

            // Returns offers in reply order. Empty product lists were left unset on each offer, as
            // in the structured path.
            return offers;
        }

        #endregion

        #endregion
    }
}
