/*
 * Turns the active stored price quotes in the cached fares XML (GDSCache.GDSFares) into StoredFare
 * objects, then links ticket numbers to them from the cached reservation XML (GDSCache.GDSPNR). A
 * GetStoredFares overload first decides where flights come from: the overload either resets the
 * lazily loaded Flights list or replaces it with the caller's list. Then GetStoredFaresInternal
 * walks each Details node. GetPricePoints builds the single price point for a quote from
 * GetFarePrice, GetFeeInfo, GetAdditionalFarePrice, GetAdditionalCollectionAndExchangeInfo,
 * GetFareBasis and GetEndorsements. GetFareBasis matches segments against Flights, and
 * GetPricePoints maps passengers through Passengers. GetTicketNumbers runs last, because it needs
 * the segment and passenger associations that GetPricePoints stored on each price point.
 */
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Fares;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.Tickets;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.Fares {

    /// <summary>
    /// Keeps the flight and passenger lists as per-instance state shared by every call. Flights is
    /// reset or replaced by each GetStoredFares overload, while Passengers is loaded once and kept
    /// for the life of the instance.
    /// </summary>
    public class FareTransactions : IFareTransactions {

        #region Variables
        /// <summary>
        /// Chooses which FlightTransactions loader the Flights getter uses. It only has an effect
        /// while _flights is null, so it must be set before the first read that follows a reset.
        /// </summary>
        private bool NeedDetailedFlights { get; set; } = false;
        #endregion

        #region Properties

        private List<Flight> _flights;
        /// <summary>
        /// Loads flights on the first read while the backing field is null and returns the same
        /// list afterwards. Assigning null forces the next read to load again, which is how the
        /// parameterless GetStoredFares overloads get fresh data.
        /// </summary>
        public List<Flight> Flights {
            get {
                if (_flights == null) {
                    var tran = new FlightTransactions();
                    if (NeedDetailedFlights) {
                        _flights = tran.GetFlightsFromBookingFileDetailed();
                    } else {
                        _flights = tran.GetFlightsFromBookingFile();
                    }
                    tran = null;
                }
                return _flights;
            }
            set { _flights = value; }
        }

        private List<Passenger> _passengers;
        /// <summary>
        /// Loads basic passenger data once per instance. No method in this class clears it, so a
        /// reused instance keeps matching against the first list it loaded unless a caller assigns
        /// a new one.
        /// </summary>
        public List<Passenger> Passengers {
            get {
                if (_passengers == null) {
                    var tran = new PassengerTransactions();
                    _passengers = tran.GetPassengersBasic();
                }
                return _passengers;
            }
            set { _passengers = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Uses the same filter as GetStoredFaresInternal: a Details node counts when it has no
        /// status attribute or its status is "A". It can report true even when GetStoredFares
        /// returns nothing. For example, a status "A" quote with no FareInfo node is counted here
        /// but yields no price point, so it is dropped there.
        /// </summary>
        public bool StoredFaresExist() {
            return GDSCache.GDSFares.Descendants(GDSCache.SNSOpenResPQTkt + "Details").Where(detail => detail.Attribute("status") == null || detail.Attribute("status").Value == "A").Any();
        }

        /// <summary>
        /// Simple fares are not read from this booking source.
        /// </summary>
        public List<FareSimple> GetFaresSimple() {
            // Returns a new empty list on every call.
            return new List<FareSimple>();
        }

        /// <summary>
        /// Setting Flights to null before the internal call makes the lazy getter reload flights
        /// from the booking file with the basic loader.
        /// </summary>
        public List<StoredFare> GetStoredFares() {
            Flights = null;
            NeedDetailedFlights = false;
            return GetStoredFaresInternal();
        }

        /// <summary>
        /// Same reset as the parameterless overload, but the caller picks the detailed or basic
        /// flight loader for the reload.
        /// </summary>
        public List<StoredFare> GetStoredFares(bool needDetailedFlights) {
            Flights = null;
            NeedDetailedFlights = needDetailedFlights;
            return GetStoredFaresInternal();
        }

        /// <summary>
        /// The caller's flights replace lazy loading and NeedDetailedFlights is left unchanged. If
        /// null is passed, the getter reloads using whichever loader flag was last set.
        /// </summary>
        public List<StoredFare> GetStoredFares(List<Flight> flights) {
            Flights = flights;
            return GetStoredFaresInternal();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds one StoredFare per active Details node that yields a price point, keeping
        /// document order. Ticket numbers are attached at the end, in a single pass over all kept
        /// fares.
        /// </summary>
        private List<StoredFare> GetStoredFaresInternal() {
            List<StoredFare> StoredFares = new List<StoredFare>();
            // A missing status attribute is treated as active, so quotes without a status are read
            // exactly like status "A" ones.
            foreach (XElement fareDetails in GDSCache.GDSFares.Descendants(GDSCache.SNSOpenResPQTkt + "Details").Where(detail => detail.Attribute("status") == null || detail.Attribute("status").Value == "A")) {
                XElement miscInfoNode = fareDetails.Element(GDSCache.SNSOpenResPQTkt + "MiscellaneousInfo");
                XElement transInfoNode = fareDetails.Element(GDSCache.SNSOpenResPQTkt + "TransactionInfo");
                // The number attribute must be present for Convert.ToInt32 to run. Tour code,
                // corporate account, plating carrier and itinerary type fall back to an empty
                // string when their nodes are missing. The dates and the input entry pass null
                // through instead.
                StoredFare sf = new StoredFare {
                    FareNumber = Convert.ToInt32(fareDetails.Attribute("number").Value),
                    QuotePerformed = DateTimeConverter.ConvertHostFormat(transInfoNode?.Element(GDSCache.SNSOpenResPQTkt + "CreateDateTime")?.Value),
                    LastDateToTicket = DateTimeConverter.ConvertHostFormat(transInfoNode?.Element(GDSCache.SNSOpenResPQTkt + "LastDateToPurchase")?.Value),
                    FareEntry = transInfoNode?.Element(GDSCache.SNSOpenResPQTkt + "InputEntry")?.Value,
                    Status = new Status {
                        Type = Status.StatusType.Booking,
                        Code = fareDetails.Attribute("status")?.Value
                    },
                    TourCode = miscInfoNode?.Element(GDSCache.SNSOpenResPQTkt + "TourNumber")?.Value ?? string.Empty,
                    CorpAcctID = miscInfoNode?.Element(GDSCache.SNSOpenResPQTkt + "CorpIdOrAcctCd")?.Value ?? string.Empty,
                    PricePoints = GetPricePoints(fareDetails),
                    PlatingCarrier = new Vendor { Code = miscInfoNode?.Element(GDSCache.SNSOpenResPQTkt + "ValidatingCarrier")?.Value ?? string.Empty },
                    ItineraryType = miscInfoNode?.Element(GDSCache.SNSOpenResPQTkt + "ItineraryType")?.Value ?? string.Empty
                };

                // Messages are split by their type attribute. "INFO" and "WARNING" go to separate
                // lists, and any other type is not copied.
                XElement messageInfoNode = fareDetails.Element(GDSCache.SNSOpenResPQTkt + "MessageInfo");

                foreach (XElement infoMsg in messageInfoNode.Elements(GDSCache.SNSOpenResPQTkt + "Message").Where(msg => msg.Attribute("type").Value == "INFO")) {
                    sf.FareMessages_Info.Add(infoMsg.Value);
                }

                foreach (XElement warningMsg in messageInfoNode.Elements(GDSCache.SNSOpenResPQTkt + "Message").Where(msg => msg.Attribute("type").Value == "WARNING")) {
                    sf.FareMessages_Warning.Add(warningMsg.Value);
                }

                // GetPricePoints yields at most one price point, and only when a FareInfo node
                // exists. A quote with no price point is dropped, and a kept quote takes its fare
                // type from that single price point.
                if (sf.PricePoints.Any()) {
                    sf.CalculatedFareType = sf.PricePoints.First().Price.CalculatedFareTypeOnPrice;
                    StoredFares.Add(sf);
                }
            }

            // The reservation XML is only queried for tickets when at least one fare was kept.
            if (StoredFares.Any()) {
                GetTicketNumbers(StoredFares);
            }

            return StoredFares;
        }


        /// <summary>
        /// Returns an empty list when FareInfo is missing, otherwise a list of exactly one price
        /// point. The fare type is settled in stages. GetFarePrice classifies it first, then
        /// GetAdditionalFarePrice may turn PUBLISHED into BTIT, and only then can pricingType "M"
        /// turn PUBLISHED into MANUAL.
        /// </summary>
        private List<PricePoint> GetPricePoints(XElement detailsNode) {
            List<PricePoint> pricePoints = new List<PricePoint>();

            FarePrice farePrice = GetFarePrice(detailsNode.Element(GDSCache.SNSOpenResPQTkt + "FareInfo"));
            if (farePrice != null) {
                GetFeeInfo(detailsNode.Element(GDSCache.SNSOpenResPQTkt + "FeeInfo"), farePrice);
                GetAdditionalFarePrice(detailsNode.Element(GDSCache.SNSOpenResPQTkt + "AdditionalFareInfo"), farePrice);
                GetAdditionalCollectionAndExchangeInfo(detailsNode, farePrice);
                farePrice.FarePricingType = detailsNode.Attribute("pricingType")?.Value;
                // Example: with no FareIndicators node and pricingType "M", the type goes from
                // PUBLISHED to MANUAL. A tour-ticket fare already became BTIT in
                // GetAdditionalFarePrice, so it stays BTIT here.
                if (farePrice.CalculatedFareTypeOnPrice == "PUBLISHED" && farePrice.FarePricingType == "M") {
                    farePrice.CalculatedFareTypeOnPrice = "MANUAL";
                }

                // FareConstruction prefers the Text child of FareCalculation. Without that child
                // it uses the element's whole text content, and it is an empty string when
                // FareCalculation is missing.
                XElement fareConstructionNode = detailsNode.Element(GDSCache.SNSOpenResPQTkt + "FareInfo")?.Element(GDSCache.SNSOpenResPQTkt + "FareCalculation");
                PricePoint p = new PricePoint {
                    Price = farePrice,
                    PassengerDescription = detailsNode.Attribute("passengerType")?.Value ?? "ADT",
                    FareBasisCodes = GetFareBasis(detailsNode),
                    FareConstruction = fareConstructionNode == null ? string.Empty : fareConstructionNode.Element(GDSCache.SNSOpenResPQTkt + "Text")?.Value ?? fareConstructionNode.Value
                };
                // The segment associations of the price point's flights are joined into one
                // StarString using GDSCache.AssociationsAndCharacter. Without flights,
                // OrigSegmentAssociation is not set here, and GetTicketNumbers skips price points
                // whose association is null.
                if (p.Flights.Count() > 0) {
                    List<string> segList = new List<string>();
                    p.Flights.ForEach(flt => { segList.Add(flt.OrigSegmentAssociation.StarredString); });
                    p.OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, segList);
                }

                List<int> associations = new List<int>();
                var nameAssociationInfoCollection = detailsNode.Elements(GDSCache.SNSOpenResPQTkt + "NameAssociationInfo");
                // This counts every NameAssociationInfo node, including ones whose passenger is
                // not found below. The count can therefore be higher than the number of
                // AssociatedPassengerNames entries.
                p.PassengerDescriptionCountOfPassengers = nameAssociationInfoCollection.Count(); // # of pax for this pax type
                foreach (XElement nameAssocNode in nameAssociationInfoCollection) {
                    // Matches by exact string equality between the nameNumber attribute and the
                    // passenger's name number and takes the first hit. Unmatched nodes are skipped
                    // without error, so they add nothing to the association or to the name list.
                    Passenger passenger = Passengers.Where(pax => pax.SabreNameNumber == nameAssocNode.Attribute("nameNumber").Value).FirstOrDefault();
                    if (passenger != null) {
                        associations.Add(passenger.AbsNameNumber);
                        p.AssociatedPassengerNames.Add(passenger.Name);
                    }
                }

                // The absolute name numbers gathered above become the passenger association that
                // GetTicketNumbers later tests against each ticket's own association.
                p.OrigPassengerAssociation = new StarString(GDSCache.AssociationsAndCharacter, associations);
                GetEndorsements(detailsNode.Element(GDSCache.SNSOpenResPQTkt + "MessageInfo"), p);
                // QuoteType is null when the Details node has no type attribute.
                p.QuoteType = detailsNode.Attribute("type")?.Value;

                pricePoints.Add(p);
            }

            return pricePoints;
        }


        /// <summary>
        /// Produces one FareBasis per SegmentInfo whose FareBasis text exists and is not "VOID", in
        /// document order. It returns null only for a null node, and an empty list when no segment
        /// qualifies.
        /// </summary>
        private List<FareBasis> GetFareBasis(XElement detailsNode) {
            if (detailsNode == null) {
                return null;
            }

            List<FareBasis> FareBasisCodes = new List<FareBasis>();
            foreach (XElement fareBasis in detailsNode.Elements(GDSCache.SNSOpenResPQTkt + "SegmentInfo")) {
                string OriginatingFBC = fareBasis.Element(GDSCache.SNSOpenResPQTkt + "FareBasis")?.Value;
                if (OriginatingFBC != null && OriginatingFBC != "VOID") {
                    XElement baggageNode = fareBasis.Element(GDSCache.SNSOpenResPQTkt + "Baggage");
                    FareBasis fb = new FareBasis {
                        BaggageAllowance = baggageNode == null ? "0" : baggageNode.Attribute("type").Value == "N" ? "NIL" : baggageNode.Attribute("allowance")?.Value + baggageNode?.Attribute("type")?.Value,
                        CodeForGDS = OriginatingFBC,
                        NotValidAfter = DateTimeConverter.ConvertHostFormat(fareBasis.Element(GDSCache.SNSOpenResPQTkt + "NotValidAfter")?.Value),
                        NotValidBefore = DateTimeConverter.ConvertHostFormat(fareBasis.Element(GDSCache.SNSOpenResPQTkt + "NotValidBefore")?.Value),
                    };

                    // Every BaggageDisclosure in the quote's MessageInfo is copied onto each fare
                    // basis. With three disclosures and two kept segments, each fare basis
                    // receives its own three entries.
                    foreach (XElement disclosure in detailsNode.Element(GDSCache.SNSOpenResPQTkt + "MessageInfo")?.Elements(GDSCache.SNSOpenResPQTkt + "BaggageDisclosure")) {
                        fb.BaggageDisclosures.Add(new BaggageDisclosure {
                            DisclosureType = disclosure.Attribute("type")?.Value,
                            DisclosureText = disclosure.Value
                        });
                    }

                    XElement flightNode = fareBasis.Element(GDSCache.SNSOpenResPQTkt + "Flight");

                    // Builds a probe flight from the segment's Flight node so that
                    // Flight.MatchesFlightAndClass can compare it with the loaded flights. The
                    // first match wins, and with no match fb.Flight keeps whatever value FareBasis
                    // starts with.
                    Flight flightToMatch = new Flight {
                        Vendor = new Vendor(flightNode.Element(GDSCache.SNSOpenResPQTkt + "MarketingFlight")?.Value, Pelvirio.ApplicationFramework.Models.General.Vendor.VendorType.Undefined),
                        FlightNumber = flightNode.Element(GDSCache.SNSOpenResPQTkt + "MarketingFlight")?.Attribute("number")?.Value,
                        StartPoint = flightNode.Element(GDSCache.SNSOpenResPQTkt + "Departure")?.Element(GDSCache.SNSOpenResPQTkt + "CityCode")?.Value,
                        StartDateTime = DateTimeConverter.ConvertHostFormat(flightNode.Element(GDSCache.SNSOpenResPQTkt + "Departure")?.Element(GDSCache.SNSOpenResPQTkt + "DateTime")?.Value),
                        EndPoint = flightNode.Element(GDSCache.SNSOpenResPQTkt + "Arrival")?.Element(GDSCache.SNSOpenResPQTkt + "CityCode")?.Value,
                        BookingClass = flightNode.Element(GDSCache.SNSOpenResPQTkt + "ClassOfService")?.Value
                    };

                    var matchedFlight = Flights.FirstOrDefault(flt => flt.MatchesFlightAndClass(flightToMatch));
                    if (matchedFlight != null) {
                        fb.Flight = matchedFlight;
                    }

                    // The current fare basis has not been added yet, so Last() is the previously
                    // kept segment. A "X" connection indicator on this segment therefore marks the
                    // previous segment's flight as a transit stop, and VOID segments in between
                    // are not counted.
                    if (flightNode.Attribute("connectionIndicator")?.Value == "X" && FareBasisCodes.Last().Flight != null) {
                        FareBasisCodes.Last().Flight.TransitStop = true;
                    }

                    // Fare components are matched on fareBasisCode equal to this segment's code,
                    // and the first match supplies the designator and brand. Segments that share a
                    // fare basis code therefore get the same values.
                    var matchingFareComponents = detailsNode.Elements(GDSCache.SNSOpenResPQTkt + "FareInfo").Elements(GDSCache.SNSOpenResPQTkt + "FareComponent").Where(fc => fc.Attribute("fareBasisCode")?.Value == OriginatingFBC);
                    if (matchingFareComponents.Any()) {
                        fb.TicketDesignator = matchingFareComponents.First().Element(GDSCache.SNSOpenResPQTkt + "TicketDesignator")?.Value;
                        fb.FareBrandName = matchingFareComponents.First().Element(GDSCache.SNSOpenResPQTkt + "BrandInfo")?.Attribute("brandDescription")?.Value;
                    }

                    FareBasisCodes.Add(fb);
                }
            }
            return FareBasisCodes;
        }

        /// <summary>
        /// Returns null when FareInfo is missing, and that null makes GetPricePoints return no
        /// price point. Missing base or total fare nodes become empty Money. An equivalent fare
        /// also needs at least one attribute, so a bare EquivalentFare element gives empty Money as
        /// well.
        /// </summary>
        private FarePrice GetFarePrice(XElement fareInfoNode) {
            if (fareInfoNode == null) {
                return null;
            }

            XElement baseFareNode = fareInfoNode.Element(GDSCache.SNSOpenResPQTkt + "BaseFare");
            XElement equivFareNode = fareInfoNode.Element(GDSCache.SNSOpenResPQTkt + "EquivalentFare");
            XElement totalFareNode = fareInfoNode.Element(GDSCache.SNSOpenResPQTkt + "TotalFare");

            FarePrice farePrice = new FarePrice {
                BasePerPersonFare = baseFareNode == null ? new Money() :
                    new Money(
                        baseFareNode.Value,
                        baseFareNode?.Attribute("currencyCode")?.Value,
                        baseFareNode?.Attribute("decimalPlace")?.Value),
                BasePerPersonFareEquivalent = (equivFareNode == null || !equivFareNode.HasAttributes) ? new Money() :
                    new Money(
                        equivFareNode.Value,
                        equivFareNode?.Attribute("currencyCode")?.Value,
                        equivFareNode?.Attribute("decimalPlace")?.Value),
                Taxes = GetTaxes(fareInfoNode.Element(GDSCache.SNSOpenResPQTkt + "TaxInfo")),
                TotalPerPersonFare = totalFareNode == null ? new Money() :
                    new Money(
                        totalFareNode.Value,
                        totalFareNode?.Attribute("currencyCode")?.Value,
                        totalFareNode?.Attribute("decimalPlace")?.Value),
                AirlineFees = new List<Fee>(),
                FareSource = fareInfoNode.Attribute("source")?.Value
            };

            // Indicators are read only when the node exists and carries attributes. Each boolean
            // is true only for the exact string "true", so "TRUE" or "1" leave it false.
            var fareIndicatorsNode = fareInfoNode.Element(GDSCache.SNSOpenResPQTkt + "FareIndicators");
            if (fareIndicatorsNode != null && fareIndicatorsNode.HasAttributes) {
                farePrice.GovernmentApprovalFare = fareIndicatorsNode.Attribute("governmentApproval")?.Value == "true";
                farePrice.NegotiatedFare = fareIndicatorsNode.Attribute("negotiatedFare")?.Value == "true";
                farePrice.PrivateFareType = fareIndicatorsNode.Attribute("privateFareType")?.Value;
                farePrice.NUCSuppressionFare = fareIndicatorsNode.Attribute("NUC_Suppression")?.Value == "true";
                farePrice.NetValuesFares = fareIndicatorsNode.Attribute("netValues")?.Value == "true";
            }

            // Earlier branches take precedence. A private fare type of "/", "@" or "P" wins over
            // everything else, so negotiatedFare "true" with privateFareType "@" gives PRIVATE.
            // After that comes NEGOTIATED, then NET for netValues or "*", then the government
            // type. With netValues and negotiatedFare both "true" the result is NEGOTIATED.
            if (farePrice.PrivateFareType == "/"
                || farePrice.PrivateFareType == "@"
                || farePrice.PrivateFareType == "P") {
                farePrice.CalculatedFareTypeOnPrice = "PRIVATE";
            } else if (farePrice.NegotiatedFare) {
                farePrice.CalculatedFareTypeOnPrice = "NEGOTIATED";
            } else if (farePrice.NetValuesFares || farePrice.PrivateFareType == "*") {
                farePrice.CalculatedFareTypeOnPrice = "NET";
            } else if (farePrice.GovernmentApprovalFare) {
                farePrice.CalculatedFareTypeOnPrice = "GOVERMENT";
            } else { // FareIndicatorsNode may have been undefined and all the above booleans and PrivateFareType will use their defaults
                farePrice.CalculatedFareTypeOnPrice = "PUBLISHED";
            }

            return farePrice;
        }

        /// <summary>
        /// Appends OB fees, then change fees, then other fees to the AirlineFees list that
        /// GetFarePrice created empty, so the list order follows that grouping. A missing FeeInfo
        /// node leaves the list empty.
        /// </summary>
        private void GetFeeInfo(XElement feeNode, FarePrice farePrice) {
            if (feeNode == null) {
                return;
            }
            foreach (XElement OBFee in feeNode.Elements(GDSCache.SNSOpenResPQTkt + "OBFee")) {
                XElement obValue = OBFee.Element(GDSCache.SNSOpenResPQTkt + "Amount");
                XElement maxAmount = OBFee.Element(GDSCache.SNSOpenResPQTkt + "MaxAmount");
                // The fee value comes from the Amount element, or from MaxAmount when Amount is
                // absent.
                XElement feeNodeValue = obValue ?? maxAmount;

                Fee OBfee = new Fee {
                    FeeType = "OBFee",
                    Code = OBFee.Attribute("code")?.Value,
                    Description = OBFee.Element(GDSCache.SNSOpenResPQTkt + "Description")?.Value,
                    BankIdentificationNumber = OBFee.Element(GDSCache.SNSOpenResPQTkt + "BankIdentificationNumber")?.Value,
                    Value = new Money(feeNodeValue.Value,
                                      feeNodeValue.Attribute("currencyCode")?.Value,
                                      feeNodeValue.Attribute("decimalPlace")?.Value)
                };
                farePrice.AirlineFees.Add(OBfee);
            }

            foreach (XElement ChangeFee in feeNode.Elements(GDSCache.SNSOpenResPQTkt + "ChangeFee")) {
                XElement CFValue = ChangeFee.Element(GDSCache.SNSOpenResPQTkt + "Amount");
                XElement AmountCollected = ChangeFee.Element(GDSCache.SNSOpenResPQTkt + "AmountCollected");

                // Waived is true only for "true". A missing Amount or AmountCollected becomes
                // empty Money, and each FeeTax child adds a tax built from its own Amount element.
                Fee CFFee = new Fee {
                    FeeType = "ChangeFee",
                    Code = ChangeFee.Attribute("code")?.Value,
                    FeeWaived = ChangeFee.Attribute("waived")?.Value == "true",
                    CollectionMethod = ChangeFee.Attribute("collectionMethod")?.Value,
                    Value = CFValue == null ? new Money() : new Money(
                        CFValue.Value,
                        CFValue.Attribute("currencyCode")?.Value,
                        CFValue.Attribute("decimalPlace")?.Value),
                    WaiverCode = ChangeFee.Element(GDSCache.SNSOpenResPQTkt + "WaiverCode")?.Value,
                    AmountCollected = AmountCollected == null ? new Money() : new Money(
                        AmountCollected.Value,
                        AmountCollected.Attribute("currencyCode")?.Value,
                        AmountCollected.Attribute("decimalPlace")?.Value),
                };
                foreach (XElement FeeTax in ChangeFee.Elements(GDSCache.SNSOpenResPQTkt + "FeeTax")) {
                    XElement CFFeeTax = FeeTax.Element(GDSCache.SNSOpenResPQTkt + "Amount");
                    Tax T = new Tax {
                        Code = FeeTax.Attribute("code")?.Value,
                        Value = new Money(CFFeeTax.Value, CFFeeTax.Attribute("currencyCode")?.Value, CFFeeTax.Attribute("decimalPlace")?.Value)
                    };
                    CFFee.FeeTaxes.Add(T);
                }
                farePrice.AirlineFees.Add(CFFee);
            }

            foreach (XElement OtherFee in feeNode.Elements(GDSCache.SNSOpenResPQTkt + "OtherFee")) {
                XElement OFValue = OtherFee.Element(GDSCache.SNSOpenResPQTkt + "Amount");
                // Other fees record code, waiver flag and amount only, and a missing Amount
                // becomes empty Money.
                Fee OFFee = new Fee {
                    FeeType = "Other",
                    Code = OtherFee.Attribute("code")?.Value,
                    FeeWaived = OtherFee.Attribute("waived")?.Value == "true",
                    Value = OFValue == null ? new Money() : new Money(
                        OFValue.Value,
                        OFValue.Attribute("currencyCode")?.Value,
                        OFValue.Attribute("decimalPlace")?.Value)
                };
                farePrice.AirlineFees.Add(OFFee);
            }
        }

        /// <summary>
        /// Fills three optional groups: net, original selling and new selling amounts. A missing
        /// group leaves those properties untouched, and an amount element without attributes
        /// becomes empty Money. XML names are case-sensitive, so the new-selling lookup matches
        /// only the exact "NewSellingFareinfo" spelling.
        /// </summary>
        private void GetAdditionalFarePrice(XElement additionalFareNode, FarePrice farePrice) {

            if (additionalFareNode == null) {
                return;
            }

            //get NetFareInfo
            XElement netFareInfo = additionalFareNode.Element(GDSCache.SNSOpenResPQTkt + "NetFareInfo");
            if (netFareInfo != null) {
                XElement baseFareNode = netFareInfo.Element(GDSCache.SNSOpenResPQTkt + "BaseFare");
                XElement equivFareNode = netFareInfo.Element(GDSCache.SNSOpenResPQTkt + "EquivalentFare");
                XElement totalFareNode = netFareInfo.Element(GDSCache.SNSOpenResPQTkt + "TotalFare");

                farePrice.BasePerPersonFareNet = baseFareNode == null || !baseFareNode.HasAttributes ? new Money() :
                    new Money(
                        baseFareNode.Value,
                        baseFareNode?.Attribute("currencyCode")?.Value,
                        baseFareNode?.Attribute("decimalPlace")?.Value);
                farePrice.BasePerPersonFareEquivalentNet = equivFareNode == null || !equivFareNode.HasAttributes ? new Money() :
                    new Money(
                        equivFareNode.Value,
                        equivFareNode?.Attribute("currencyCode")?.Value,
                        equivFareNode?.Attribute("decimalPlace")?.Value);
                farePrice.TotalPerPersonFareNet = totalFareNode == null || !totalFareNode.HasAttributes ? new Money() :
                    new Money(
                        totalFareNode.Value,
                        totalFareNode?.Attribute("currencyCode")?.Value,
                        totalFareNode?.Attribute("decimalPlace")?.Value);

                XElement markupNode = netFareInfo.Element(GDSCache.SNSOpenResPQTkt + "MarkUp");
                farePrice.Markup = (markupNode == null || !markupNode.HasAttributes) ? new Money() :
                    new Money(
                        markupNode.Value,
                        markupNode?.Attribute("currencyCode")?.Value,
                        markupNode?.Attribute("decimalPlace")?.Value);

                // Only a PUBLISHED fare is promoted to BTIT, so a NET or PRIVATE fare with
                // tourTicket "true" keeps its type. Because this runs before the manual check in
                // GetPricePoints, BTIT is never turned into MANUAL.
                farePrice.BTITFare = (netFareInfo.Attribute("tourTicket")?.Value == "true");
                if (farePrice.BTITFare && farePrice.CalculatedFareTypeOnPrice == "PUBLISHED") {
                    farePrice.CalculatedFareTypeOnPrice = "BTIT";
                }
            }

            //get OriginalSellingFareInfo
            XElement origFareNode = additionalFareNode.Element(GDSCache.SNSOpenResPQTkt + "OriginalSellingFareInfo");
            if (origFareNode != null) {
                XElement baseFareNode = origFareNode.Element(GDSCache.SNSOpenResPQTkt + "BaseFare");
                XElement equivFareNode = origFareNode.Element(GDSCache.SNSOpenResPQTkt + "EquivalentFare");
                XElement totalFareNode = origFareNode.Element(GDSCache.SNSOpenResPQTkt + "TotalFare");
                farePrice.BasePerPersonFareOriginalSelling = baseFareNode == null || !baseFareNode.HasAttributes ? new Money() :
                    new Money(
                        baseFareNode.Value,
                        baseFareNode?.Attribute("currencyCode")?.Value,
                        baseFareNode?.Attribute("decimalPlace")?.Value);
                farePrice.BasePerPersonFareEquivalentOriginalSelling = equivFareNode == null || !equivFareNode.HasAttributes ? new Money() :
                    new Money(
                        equivFareNode.Value,
                        equivFareNode?.Attribute("currencyCode")?.Value,
                        equivFareNode?.Attribute("decimalPlace")?.Value);
                farePrice.TotalPerPersonFareOriginalSelling = totalFareNode == null || !totalFareNode.HasAttributes ? new Money() :
                    new Money(
                        totalFareNode.Value,
                        totalFareNode?.Attribute("currencyCode")?.Value,
                        totalFareNode?.Attribute("decimalPlace")?.Value);
            }

            //get NewSellingFareInfo
            XElement newFareNode = additionalFareNode.Element(GDSCache.SNSOpenResPQTkt + "NewSellingFareinfo");
            if (newFareNode != null) {
                XElement baseFareNode = newFareNode.Element(GDSCache.SNSOpenResPQTkt + "BaseFare");
                XElement equivFareNode = newFareNode.Element(GDSCache.SNSOpenResPQTkt + "EquivalentFare");
                XElement totalFareNode = newFareNode.Element(GDSCache.SNSOpenResPQTkt + "TotalFare");
                farePrice.BasePerPersonFareNewSelling = baseFareNode == null || !baseFareNode.HasAttributes ? new Money() :
                    new Money(
                        baseFareNode.Value,
                        baseFareNode?.Attribute("currencyCode")?.Value,
                        baseFareNode?.Attribute("decimalPlace")?.Value);
                farePrice.BasePerPersonFareEquivalentNewSelling = equivFareNode == null || !equivFareNode.HasAttributes ? new Money() :
                    new Money(
                        equivFareNode.Value,
                        equivFareNode?.Attribute("currencyCode")?.Value,
                        equivFareNode?.Attribute("decimalPlace")?.Value);
                farePrice.TotalPerPersonFareNewSelling = totalFareNode == null || !totalFareNode.HasAttributes ? new Money() :
                    new Money(
                        totalFareNode.Value,
                        totalFareNode?.Attribute("currencyCode")?.Value,
                        totalFareNode?.Attribute("decimalPlace")?.Value);
            }

        }

        /// <summary>
        /// Only the additional collection block is read. Its total defaults to empty Money, and
        /// each Taxes child must have a code attribute and an Amount element.
        /// </summary>
        private void GetAdditionalCollectionAndExchangeInfo(XElement fareDetails, FarePrice farePrice) {

            #region Additional Collection
            XElement additionalCollectNode = fareDetails.Element(GDSCache.SNSOpenResPQTkt + "AddCollectInfo");
            if (additionalCollectNode != null) {
                XElement totalAmtNode = additionalCollectNode.Element(GDSCache.SNSOpenResPQTkt + "TotalAmount");
                FareAdditionalCollection collectionInfo = new FareAdditionalCollection {
                    TotalAmount = totalAmtNode == null ? new Money() :
                    new Money(
                        totalAmtNode.Value,
                        totalAmtNode?.Attribute("currencyCode")?.Value,
                        totalAmtNode?.Attribute("decimalPlace")?.Value)
                };

                foreach (XElement taxNode in additionalCollectNode.Elements(GDSCache.SNSOpenResPQTkt + "Taxes")) {
                    XElement valueNode = taxNode.Element(GDSCache.SNSOpenResPQTkt + "Amount");
                    Tax collTax = new Tax {
                        Code = taxNode.Attribute("code").Value,
                        Value = new Money(valueNode.Value,
                                          valueNode?.Attribute("currencyCode")?.Value,
                                          valueNode?.Attribute("decimalPlace")?.Value)
                    };
                    collectionInfo.Taxes.Add(collTax);
                }
                farePrice.AdditionalCollectionInfo = collectionInfo;
            }
            #endregion
        }

        /// <summary>
        /// Descendants finds Remarks at any depth under MessageInfo. Each one becomes an
        /// endorsement in document order, typed by its type attribute. For example, "EO2" maps to
        /// AirlineEndorsement, and any unlisted type falls back to Endorsement just like "ENS".
        /// </summary>
        private void GetEndorsements(XElement messageInfoNode, PricePoint currentPrice) {
            if (messageInfoNode == null) {
                return;
            }
            foreach (XElement remark in messageInfoNode.Descendants(GDSCache.SNSOpenResPQTkt + "Remarks")) {

                FareEndorsement fe = new FareEndorsement {
                    OrigData = remark.Value
                };

                switch (remark.Attribute("type").Value) {
                    case "ENS":
                        fe.EndorsementType = FareEndorsement.EndorsementInfo.Endorsement;
                        break;
                    case "END":
                        fe.EndorsementType = FareEndorsement.EndorsementInfo.InternalEndorsement;
                        break;
                    case "ENO":
                    case "EO1":
                    case "EO2":
                        fe.EndorsementType = FareEndorsement.EndorsementInfo.AirlineEndorsement;
                        break;
                    case "EOD":
                        fe.EndorsementType = FareEndorsement.EndorsementInfo.OnDEndorsement;
                        break;
                    case "RES":
                        fe.EndorsementType = FareEndorsement.EndorsementInfo.ReissueFareRule;
                        break;
                    case "RTE":
                        fe.EndorsementType = FareEndorsement.EndorsementInfo.RefundableFareRule;
                        break;
                    case "MSK":
                    case "RMK":
                        fe.EndorsementType = FareEndorsement.EndorsementInfo.Remark;
                        break;
                    default:
                        fe.EndorsementType = FareEndorsement.EndorsementInfo.Endorsement;
                        break;
                }

                currentPrice.Endorsements.Add(fe);
            }
        }

        /// <summary>
        /// Returns an empty list rather than null when TaxInfo is missing. Tax elements without an
        /// Amount child are skipped, so only taxes with a value are listed.
        /// </summary>
        private List<Tax> GetTaxes(XElement taxInfoNode) {
            List<Tax> Taxes = new List<Tax>();

            if (taxInfoNode != null) {
                foreach (XElement taxNode in taxInfoNode.Elements(GDSCache.SNSOpenResPQTkt + "Tax")) {
                    XElement amountNode = taxNode.Element(GDSCache.SNSOpenResPQTkt + "Amount");
                    if (amountNode != null) {
                        Tax tax = new Tax {
                            Code = taxNode.Attribute("code")?.Value,
                            Value = new Money(amountNode.Value,
                                              amountNode?.Attribute("currencyCode")?.Value,
                                              amountNode?.Attribute("decimalPlace")?.Value)
                        };
                        Taxes.Add(tax);
                    }
                }
            }

            return Taxes;
        }

        /// <summary>
        /// For each price point segment number, finds the reservation Air segment whose sequence
        /// attribute equals it. It then reads that segment's special requests with code "TKNE" and
        /// looks up the loaded tickets whose full number equals the request's TicketNumber text.
        /// </summary>
        private void GetTicketNumbers(List<StoredFare> storedFares) {

            // This is a deferred LINQ to XML query, so it is evaluated again on each Any and Where
            // call below. It is only used when the reservation contains at least one Air segment.
            var segments = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation").Descendants(GDSCache.SNSGetRes + "Segments").Descendants(GDSCache.SNSGetRes + "Segment").Descendants(GDSCache.SNSGetRes + "Air");

            if (segments.Any()) {
                var tranTickets = new TicketTransactions();
                var tickets = tranTickets.GetTicketNumbers();

                foreach (StoredFare sf in storedFares) {
                    foreach (PricePoint pp in sf.PricePoints) {
                        if (pp.OrigSegmentAssociation != null) {
                            // Segment numbers from the StarString are compared as strings against
                            // the sequence attribute, and only the first Air segment with that
                            // sequence is searched.
                            foreach (var segNum in pp.OrigSegmentAssociation.ToArray()) {
                                var matchingSegments = segments.Where(seg => seg.Attribute("sequence")?.Value == segNum);
                                if (matchingSegments.Any()) {
                                    foreach (XElement tkt in matchingSegments.First().Elements(GDSCache.SNSGetRes + "SegmentSpecialRequests").Descendants(GDSCache.SNSGetRes + "GenericSpecialRequest").Where(ssr => ssr.Element(GDSCache.SNSGetRes + "Code")?.Value == "TKNE")) {
                                        var matchingTickets = tickets.Where(t => t.FullTicketNumber == tkt.Element(GDSCache.SNSGetRes + "TicketNumber")?.Value);
                                        if (matchingTickets.Any()) {
                                            foreach (TicketNumber t in matchingTickets) {
                                                // Tickets flagged UnMatchedOrigPassengers are never
                                                // attached to a fare.
                                                if (t.UnMatchedOrigPassengers) { // if not matched
                                                    continue;
                                                }
                                                // A ticket is attached when its passenger
                                                // association contains the price point's
                                                // association. List.Contains keeps a ticket that is
                                                // reached through several segments or price points
                                                // from being added twice, as judged by TicketNumber
                                                // equality.
                                                if (t.OrigPassengerAssociation.Contains(pp.OrigPassengerAssociation)) {
                                                    if (!sf.TicketNumbers.Contains(t)) {
                                                        sf.TicketNumbers.Add(t);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

    }

}
