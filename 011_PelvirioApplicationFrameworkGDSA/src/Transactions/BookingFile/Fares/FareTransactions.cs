/*
 * Builds StoredFare objects from the Amadeus booking record and fare XML held in GDSCache,
 * attaching price points, fare basis codes, taxes, dates, tour codes, endorsements, ticket numbers
 * and form of payment to each fare. The public GetStoredFares overloads set up the flight list,
 * then GetStoredFaresInternal either switches to GetStoredFaresFromTstData or walks each fareList
 * element through GetPricePoints, GetFareBasis, GetFarePrice and GetTaxes. Related booking data is
 * held in lazily loaded properties whose backing fields act as a per-instance cache: a getter
 * loads on first read, and assigning null forces a reload on the next read. Segment and passenger
 * reference numbers in the fare XML are mapped to booking line numbers through PaxSegReference
 * before they are matched.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.FormOfPayment;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Comms;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Helpers;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.Tickets;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.FormOfPayment;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Fares;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.Fares
{
    /// <summary>
    /// The transaction class for fare components. 
    /// </summary>
    public class FareTransactions : IFareTransactions
    {
        /// <summary>
        /// Holds one fare basis string and its raw baggage text from a tstData fareElement until
        /// GetStoredFaresFromTstData pairs it with a flight by position.
        /// </summary>
        private class TempFBData
        {
            public string BaggageAllowance { get; set; }
            public string FareBasis { get; set; }
        }
        /// <summary>
        /// Chooses which flight loader the Flights getter uses on its next load; the first two
        /// GetStoredFares overloads set it, and the overload that takes a list leaves it unchanged.
        /// </summary>
        private bool NeedDetailedFlights;
        /// <summary>
        /// flights copy for local usage
        /// </summary>
        private List<Flight> _flights;

        /// <summary>
        /// local tickets copy for local usage
        /// </summary>
        private List<TicketNumber> _allTicketNumbers;

        /// <summary>
        /// local passengers copy for local usage
        /// </summary>
        private List<Passenger> _passengers;

        /// <summary>
        /// local fop copy for local usage
        /// </summary>
        private List<FOPBase> _formOfPayments;

        /// <summary>
        /// local tour codes copy for local usage
        /// </summary>
        private List<Tourcode> _tourCodes;

        /// <summary>
        /// local Fare Endorsements copy for local usage
        /// </summary>
        private List<FareEndorsement> _fareEndorsements;

        /// <summary>
        /// Flights copy for local usage
        /// </summary>
        public List<Flight> Flights { get => _flights == null
                ? _flights = NeedDetailedFlights
                    ? (new FlightTransactions()).GetFlightsFromBookingFileDetailed()
                    : (new FlightTransactions()).GetFlightsFromBookingFile()
                : _flights;
            // Assigning null clears the cache, so the next read reloads through FlightTransactions
            // with the detailed or basic loader according to NeedDetailedFlights; assigning a list
            // makes every later lookup in this instance use that list.
            set => _flights = value;
        }

        /// <summary>
        /// All ticket numbers copy for local usage
        /// </summary>
        public List<TicketNumber> AllTicketNumbers {
            // Loaded from TicketTransactions on first read and kept until set to null;
            // GetStoredFaresInternal clears it at the start of each run so ticket numbers come
            // from a fresh load.
            get => _allTicketNumbers == null 
                ? _allTicketNumbers = (new TicketTransactions()).GetTicketNumbers()
                    : _allTicketNumbers;
            set => _allTicketNumbers = value;
        }

        /// <summary>
        /// local passengers copy for local usage
        /// </summary>
        internal List<Passenger> Passengers
        {
            // Same lazy pattern, filled from GetPassengersBasic; GetPricePoints and
            // GetStoredFaresFromTstData look passengers up here by AbsNameNumber.
            get => _passengers == null
                ? _passengers = (new PassengerTransactions()).GetPassengersBasic()
                : _passengers;
            set => _passengers = value;
        }

        /// <summary>
        /// local fop copy for local usage
        /// </summary>
        public List<FOPBase> FormOfPayments
        {
            // GetStoredFaresInternal matches each fare against these entries and also uses their
            // total count to decide whether to query the TST display.
            get => _formOfPayments == null
                ? _formOfPayments = (new FormOfPaymentTransactions()).GetFormOfPayment()
                : _formOfPayments;
            set => _formOfPayments = value;
        }

        /// <summary>
        /// local tour codes copy for local usage
        /// </summary>
        private List<Tourcode> TourCodes
        {
            get
            {
                // Built only when the cache is empty, from every dataElementsIndiv in the cached
                // booking record whose segmentName is FT.
                if (_tourCodes == null)
                {
                    var dataElementsMasters = GDSCache.GDSPNR.Descendants("dataElementsMaster").Descendants("dataElementsIndiv").Where(dei => dei.Element("elementManagementData").Element("segmentName").Value == "FT");
                    _tourCodes = new List<Tourcode>();
                    foreach (var dataElement in dataElementsMasters)
                    {
                        // The converter supplies the passenger and segment associations that are
                        // later compared with each fare's flights and passenger.
                        AssociationsConverter associations = new AssociationsConverter(dataElement);
                        var freeFlow = dataElement.Element("otherDataFreetext")?.Element("longFreetext")?.Value;
                        // Elements without long free text are skipped, as are those whose text
                        // does not match the configured tour code pattern. The list can therefore
                        // be shorter than the number of FT elements.
                        if (freeFlow != null)
                        {
                            Match tc = Regex.Match(freeFlow, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_TourCode"));
                            if (tc.Success)
                            {
                                // The element's line number becomes OrigNumber; Convert.ToInt32
                                // throws if that text is not an integer.
                                _tourCodes.Add(new Tourcode
                                {
                                    OrigNumber = Convert.ToInt32(dataElement.Element("elementManagementData").Element("lineNumber").Value),
                                    OrigData = tc.Groups["FreeFlow"].Value,
                                    OrigPassengerAssociation = associations.Passengers,
                                    OrigSegmentAssociation = associations.Segments,
                                    TourCode = string.IsNullOrEmpty(tc.Groups["TourCode"].Value) ? string.IsNullOrEmpty(tc.Groups["FreeFlow"].Value) ? "" : tc.Groups["FreeFlow"].Value : tc.Groups["TourCode"].Value,
                                    TourType = tc.Groups["TourType"].Value
                                });
                            }
                        }
                    }
                }
                return _tourCodes;
            }
            set => _tourCodes = value;
        }

        /// <summary>
        /// local Fare Endorsements copy for local usage
        /// </summary>
        private List<FareEndorsement> FareEndorsements
        {
            get
            {
                // Loads FE elements with the same pattern as TourCodes, but keeps every element
                // that has free text, unparsed, with its whole text in OrigData. GetPricePoints
                // tells infant endorsements apart by an INF prefix in that text.
                if (_fareEndorsements == null)
                {
                    var dataElementsMasters = GDSCache.GDSPNR.Descendants("dataElementsMaster").Descendants("dataElementsIndiv").Where(dei => dei.Element("elementManagementData").Element("segmentName").Value == "FE");
                    _fareEndorsements = new List<FareEndorsement>();
                    foreach (var dataElement in dataElementsMasters)
                    {
                        AssociationsConverter associations = new AssociationsConverter(dataElement);
                        var freeFlow = dataElement.Element("otherDataFreetext")?.Element("longFreetext")?.Value;
                        if (freeFlow != null)
                        {
                            _fareEndorsements.Add(new FareEndorsement
                            {
                                OrigPassengerAssociation = associations.Passengers,
                                OrigSegmentAssociation = associations.Segments,
                                OrigData = freeFlow,
                                OrigNumber = Convert.ToInt32(dataElement.Element("elementManagementData").Element("lineNumber").Value)
                            });
                        }
                    }
                }
                return _fareEndorsements;
            }
            set => _fareEndorsements = value;
        }

        /// <summary>
        /// Amadeus gives its stored fares through GetStoredFares; there is no simple fare list, so
        /// this answers an empty one.
        /// </summary>
        public List<FareSimple> GetFaresSimple()
        {
            return new List<FareSimple>();
        }

        /// <summary>
        /// Checks if TST exits in PNR
        /// </summary>
        /// <returns></returns>
        public bool StoredFaresExist()
        {
            return GDSCache.TSTExists();
        }

        /// <summary>
        /// Gets all stored fares from GDS. Multi-thread is false.
        /// </summary>
        /// <returns>The stored fares.</returns>
        public List<StoredFare> GetStoredFares()
        {
            // Clearing Flights before setting the flag means the first Flights read inside
            // GetStoredFaresInternal reloads with the basic loader instead of reusing flights from
            // an earlier call.
            Flights = null;
            NeedDetailedFlights = false;
            return GetStoredFaresInternal();
        }

        /// <summary>
        /// Gets all stored fares from GDS.
        /// </summary>
        /// <returns>The stored fares.</returns>
        public List<StoredFare> GetStoredFares(bool needDetailedFlights)
        {
            // Same as the parameterless overload, but the caller chooses between the detailed and
            // the basic flight loader.
            Flights = null;
            NeedDetailedFlights = needDetailedFlights;
            return GetStoredFaresInternal();
        }

        /// <summary>
        /// Gets all stored fares from GDS.
        /// </summary>
        /// <param name="flights">provide flights manually if system already downloaded them</param>
        /// <returns>The stored fares.</returns>
        public List<StoredFare> GetStoredFares(List<Flight> flights)
        {
            // The supplied list replaces the cache directly. NeedDetailedFlights keeps its
            // previous value, which matters only if null is passed and the getter has to load
            // flights itself.
            Flights = flights;
            return GetStoredFaresInternal();
        }

        /// <summary>
        /// Gets all stored fares from GDS.
        /// </summary>
        /// <returns>The stored fares.</returns>
        private List<StoredFare> GetStoredFaresInternal()
        {
            // When web-service mode is on and the credentials have no Ticket_DisplayTST entry, the
            // reduced tstData path runs instead, and none of the caches below are reset.
            if (
                GDSConnector.WebServicesModeOn &&
                !WebServicesAPI.Credentials.AmadeusTransVers.ContainsKey("Ticket_DisplayTST")
                )
            {
                return GetStoredFaresFromTstData();
            }

            // Setting each cache to null forces its lazy getter to reload, so a reused instance
            // does not mix in data from an earlier booking; Flights is handled by the public
            // overloads.
            TourCodes = null;
            FareEndorsements = null;
            FormOfPayments = null;
            Passengers = null;
            AllTicketNumbers = null;

            var storedFares = new List<StoredFare>();
            // One StoredFare is created per fareList element in the cached fare XML, and its fare
            // number comes from fareReference/uniqueReference.
            foreach (var singleFare in GDSCache.GDSFares.Descendants("fareList"))
            {
                // LastDateToTicket uses the LT qualifier of lastTktDate and QuotePerformed uses
                // CRD; each becomes default(DateTime) when absent. GetPricePoints returns exactly
                // one entry, so the First() calls below find a price point.
                var nsf = new StoredFare
                {
                    FareNumber = Convert.ToInt32(singleFare.Element("fareReference").Element("uniqueReference").Value),
                    LastDateToTicket = GetTicketingDates(singleFare.Elements("lastTktDate"), "LT"),
                    PricePoints = GetPricePoints(singleFare),
                    PlatingCarrier = GetPlatingCarrier(singleFare),
                    QuotePerformed = GetTicketingDates(singleFare.Elements("lastTktDate"), "CRD")
                };
                // A tour code applies when its segment association contains every flight of the
                // fare and its passenger association contains the price point's passengers. The
                // first match in booking order wins, and if the fare has no flights, All holds for
                // every entry, so the first tour code is taken.
                var tourCodes = TourCodes.Where(tc => nsf.Flights.All(flt => tc.OrigSegmentAssociation.Contains(flt.OrigSegmentAssociation) && tc.OrigPassengerAssociation.Contains(nsf.PricePoints.First().OrigPassengerAssociation)));
                if (tourCodes.Any())
                {
                    nsf.TourCode = tourCodes.First().TourCode;
                }
                else
                {
                    // A fare without a matching tour code gets an empty string rather than null.
                    nsf.TourCode = string.Empty;
                }
                if (nsf.PricePoints.Any())
                {
                    // Ticket numbers are matched against the single price point; GetTicketNumbers
                    // keeps infant and adult tickets apart.
                    nsf.TicketNumbers = GetTicketNumbers(nsf.PricePoints.First());
                }

                // Infant forms of payment are those whose matching text starts with INF and whose
                // associations cover every flight of the fare and the price point's passengers.
                var inffops = FormOfPayments.Where(fp => nsf.Flights.All(flt => fp.OrigDataUsedForFareMatchingOnAmadeus != null && fp.OrigDataUsedForFareMatchingOnAmadeus.StartsWith("INF") && fp.OrigSegmentAssociation.Contains(flt.OrigSegmentAssociation) && fp.OrigPassengerAssociation.Contains(nsf.PricePoints.First().OrigPassengerAssociation)));
                // An infant fare uses the infant forms of payment when there are any. Every other
                // fare, and an infant fare without one, uses the non-INF forms of payment under
                // the same association test.
                var adultfops = nsf.PricePoints.First().PassengerDescription == "INF" && inffops.Any() ? inffops : FormOfPayments.Where(fp => nsf.Flights.All(flt => fp.OrigDataUsedForFareMatchingOnAmadeus != null && !fp.OrigDataUsedForFareMatchingOnAmadeus.StartsWith("INF") && fp.OrigSegmentAssociation.Contains(flt.OrigSegmentAssociation) && fp.OrigPassengerAssociation.Contains(nsf.PricePoints.First().OrigPassengerAssociation)));

                // A single match is taken directly. With no match or several matches, the branch
                // below decides, and if that branch does not run, FormOfPayment is not set.
                if (adultfops.Any() && adultfops.Count() == 1)
                {
                    nsf.FormOfPayment = adultfops.First();
                }
                // Only if more than one FOP present on the PNR, we need to know the FOP from original pricing by query the TST itself
                else if (FormOfPayments.Count() > 1)
                {
                    // Sends the display entry for this fare number, so fare 2 gives TQT/T2, and
                    // reads the raw reply from the cache's LastCrypticResponse right after the
                    // send.
                    GDSConnector.SendCrypticEntry($"TQT/T{nsf.FareNumber}", true, true);
                    var rawTst = GDSCache.LastCrypticResponse.RawResponse;
                    var fopInTST = Regex.Match(rawTst, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_FOPFromTSTDisplay"), RegexOptions.Multiline);
                    if (fopInTST.Success)
                    {
                        // The FOPNum group is compared as text with each form of payment's
                        // OrigNumber, so group "3" selects the entry with OrigNumber 3. No match
                        // leaves FormOfPayment null.
                        nsf.FormOfPayment = FormOfPayments.Where(fp => fp.OrigNumber.ToString() == fopInTST.Groups["FOPNum"].Value).FirstOrDefault();
                    }
                }
                storedFares.Add(nsf);
            }

            return storedFares;
        }

        /// <summary>
        /// Gets price points from GDS
        /// </summary>
        /// <param name="sf"></param>
        private List<PricePoint> GetPricePoints(XElement sf)
        {
            // Always returns a list with exactly one price point that covers every passenger
            // referenced by the fare.
            var pricePoints = new List<PricePoint>();
            // Associations are built from the fare's segment references and its paxSegReference
            // block, then reused for tour code, form of payment and endorsement matching.
            var associations = new AssociationsConverter(sf.Descendants("segmentInformation").Descendants("segmentReference"), sf.Element("paxSegReference"));
            var pricePoint = new PricePoint
            {
                OrigPassengerAssociation = associations.Passengers,
                OrigSegmentAssociation = associations.Segments,
                FareBasisCodes = GetFareBasis(sf),
                Price = GetFarePrice(sf)
            };
            // A tstFlag of INF marks an infant fare, which changes how passengers and endorsements
            // are picked below.
            var paxType = sf.Element("statusInformation").Element("firstStatusDetails").Element("tstFlag").Value;
            #region Passengers associated with this pricepoint
            var paxref = sf.Element("paxSegReference").Elements("refDetails");
            foreach (var pax in paxref)
            {
                var passengerReferenceNumber = pax.Element("refNumber").Value;
                // The fare's own passenger reference is mapped through PaxSegReference to a
                // booking name number, which is then compared as text with AbsNameNumber.
                var paxRealNum = PaxSegReference.PaxReference[passengerReferenceNumber];
                // Several passenger entries can share one name number. An infant fare takes only
                // the INF-typed entry, and any other fare takes the first entry with that number.
                var passenger = paxType == "INF" 
                    ? Passengers.Where(vPax => vPax.AbsNameNumber.ToString() == paxRealNum && vPax.Type == "INF").FirstOrDefault()
                    : Passengers.Where(vPax => vPax.AbsNameNumber.ToString() == paxRealNum).FirstOrDefault();
                if (passenger != null)
                {
                    pricePoint.AssociatedPassengerNames.Add(passenger.Name);
                    // PassengerDescription is overwritten for each passenger found, so the last
                    // one found decides it.
                    pricePoint.PassengerDescription = passenger.Type;
                }
            }
            // Every reference is counted, including those whose passenger was not found, so the
            // count can exceed the number of names added.
            pricePoint.PassengerDescriptionCountOfPassengers = paxref.Count();
            #endregion
            #region FareConstruction
            var fareConstruction = sf.Elements("otherPricingInfo");
            // Only FCA attributes are used; if several appear, the last one's description becomes
            // FareConstruction.
            foreach (var attr in fareConstruction.Elements("attributeDetails"))
            {
                switch (attr.Element("attributeType").Value)
                {
                    case "FCA":
                        pricePoint.FareConstruction = attr.Element("attributeDescription").Value;
                        break;
                }
            }
            #endregion
            #region QuoteType
            var pricingInformation = sf.Element("pricingInformation");
            if (pricingInformation != null)
            {
                // QuoteType is not set when pricingInformation is missing, and becomes null when
                // tstInformation or tstIndicator is missing.
                pricePoint.QuoteType = pricingInformation.Element("tstInformation")?.Element("tstIndicator")?.Value;
            }
            #endregion
            #region Endorsements
            // Endorsements follow the same infant rule as forms of payment: INF-prefixed ones are
            // used only for an infant fare that has any, and otherwise the non-INF ones are used.
            // Each endorsement must cover every flight of the price point and its passengers.
            var fareEndorsements = FareEndorsements.Where(fe => fe.OrigData.StartsWith("INF") && pricePoint.Flights.All(flt => fe.OrigSegmentAssociation.Contains(flt.OrigSegmentAssociation) && fe.OrigPassengerAssociation.Contains(pricePoint.OrigPassengerAssociation)));
            var paxfareEndorsements = paxType == "INF" && fareEndorsements.Any() ? fareEndorsements : FareEndorsements.Where(fe => !fe.OrigData.StartsWith("INF") && pricePoint.Flights.All(flt => fe.OrigSegmentAssociation.Contains(flt.OrigSegmentAssociation) && fe.OrigPassengerAssociation.Contains(pricePoint.OrigPassengerAssociation)));
            if(paxfareEndorsements.Any())
            {
                pricePoint.Endorsements.AddRange(paxfareEndorsements);
            }
            #endregion

            pricePoints.Add(pricePoint);
            return pricePoints;
        }

        /// <summary>
        /// Returns the fare basis codes.
        /// </summary>
        /// <param name="sf">The XElement representation of the fare.</param>
        /// <returns>
        /// The fare basis codes.
        /// </returns>
        private List<FareBasis> GetFareBasis(XElement sf)
        {
            // One FareBasis is produced per segmentInformation element, except ARNK ones, in XML
            // order.
            var thisFareBasis = new List<FareBasis>();
            foreach (var segInfo in sf.Elements("segmentInformation"))
            {
                // Skip arunk or arnk since it's not an airport
                var connexInfo = segInfo.Element("connexInformation").Element("connecDetails").Elements("routingInformation");
                // Only the first routingInformation element is checked for the ARNK text.
                if (connexInfo.Any() && connexInfo.First().Value.Contains("ARNK"))
                {
                    continue;
                }
                // A connexType of X marks the previous fare basis in the list, not the current
                // one, as a transit stop; the current segment is still added below.
                if (segInfo.Element("connexInformation").Element("connecDetails").Element("connexType").Value == "X")
                {
                    thisFareBasis.Last().Flight.TransitStop = true;
                }
                var segmentReferenceNumber = segInfo.Element("segmentReference").Element("refDetails").Element("refNumber").Value;
                // The segment reference is mapped through PaxSegReference and matched as text
                // against Flight.OrigNumber. When no flight matches, Flight stays null and Vendor
                // is an empty Vendor.
                var fltRealNum = PaxSegReference.SegReference[segmentReferenceNumber];
                var tempFlight = Flights.Where(flt => flt.OrigNumber.ToString() == fltRealNum).FirstOrDefault();
                // Validity dates come from the fare-level validityInformation with qualifiers A
                // and B, so every fare basis of one fare gets the same pair.
                var newFareBasis = new FareBasis
                {
                    Vendor = tempFlight != null 
                        ? tempFlight.Vendor 
                        : new Vendor(),
                    NotValidAfter = GetTicketingDates(sf.Elements("validityInformation"), "A"),
                    NotValidBefore = GetTicketingDates(sf.Elements("validityInformation"), "B"),
                    FareRules = new List<FareRule>(),
                    Flight = tempFlight
                };
                #region BaggageAllowance
                // Without bagAllowanceInformation the allowance is left unset.
                if (segInfo.Element("bagAllowanceInformation")!=null)
                {
                    var thisBaggageAllowance = segInfo.Element("bagAllowanceInformation").Element("bagAllowanceDetails");
                    // W joins weight and unit, so 20 and K give 20K. N gives the piece count, so 2
                    // gives "2 PC". Any other type gives "0".
                    switch (thisBaggageAllowance.Element("baggageType").Value)
                    {
                        case "W":
                            newFareBasis.BaggageAllowance = $"{thisBaggageAllowance.Element("baggageWeight")?.Value}{thisBaggageAllowance.Element("measureUnit")?.Value}";
                            break;
                        case "N":
                            newFareBasis.BaggageAllowance = $"{thisBaggageAllowance.Element("baggageQuantity")?.Value} PC";
                            break;
                        default:
                            newFareBasis.BaggageAllowance = "0";
                            break;
                    }
                }
                
                #endregion

                #region FareBasis
                var fareQualifier = segInfo.Element("fareQualifier");
                if (fareQualifier != null)
                { 
                    var fareBasisDetails = fareQualifier.Element("fareBasisDetails");
                    if (fareBasisDetails != null)
                    {
                        newFareBasis.TicketDesignator = fareBasisDetails.Element("ticketDesignator")?.Value ?? string.Empty;
                        // The code is primaryCode followed by fareBasisCode, plus a space and the
                        // ticket designator when one exists, so AB, CDE and XY give "ABCDE XY".
                        // Without a fareBasisCode element, only primaryCode is used.
                        newFareBasis.CodeForGDS = fareBasisDetails.Element("fareBasisCode") != null ? string.IsNullOrEmpty(newFareBasis.TicketDesignator) ? $"{fareBasisDetails.Element("primaryCode")?.Value}{fareBasisDetails.Element("fareBasisCode")?.Value}" : $"{fareBasisDetails.Element("primaryCode")?.Value}{fareBasisDetails.Element("fareBasisCode")?.Value} {newFareBasis.TicketDesignator}" : fareBasisDetails.Element("primaryCode")?.Value;
                    }
                }
                #endregion
                // The brand is found by comparing rateTariffClass with the full CodeForGDS,
                // including any appended designator. The first match wins, and no match leaves
                // FareBrandName unset.
                var fareComponentDetails = sf.Elements("fareComponentDetailsGroup").Where(fcd => fcd.Element("componentClassInfo")?.Element("fareBasisDetails")?.Element("rateTariffClass")?.Value == newFareBasis.CodeForGDS).FirstOrDefault();
                if(fareComponentDetails!= null)
                {
                    newFareBasis.FareBrandName = fareComponentDetails.Element("fareFamilyDetails")?.Element("fareFamilyname")?.Value;
                }
                thisFareBasis.Add(newFareBasis);
            }
            return thisFareBasis;
        }

        /// <summary>
        /// Gets the price of a faretransaction object
        /// </summary>
        /// <param name="sf">The stored fare XElement</param>
        private FarePrice GetFarePrice(XElement sf)
        {
            // Without fareDataInformation, an empty price with no taxes is returned, and
            // AirlineFees is not set in that case.
            var fareDataInformation = sf.Element("fareDataInformation");
            if (fareDataInformation == null)
            {
                return new FarePrice
                {
                    BasePerPersonFare = new Money(),
                    Taxes = new List<Tax>(),
                    TotalPerPersonFare = new Money()
                };
            }
            // Amount lines are picked by fareDataQualifier: B feeds the base fare, E its
            // equivalent and 712 the total. Only the first line of each kind is used.
            var fareInfoBase = fareDataInformation.Elements("fareDataSupInformation").Where(fdsi => fdsi.Element("fareDataQualifier").Value == "B").FirstOrDefault();
            var fareInfoEquiv = fareDataInformation.Elements("fareDataSupInformation").Where(fdsi => fdsi.Element("fareDataQualifier").Value == "E").FirstOrDefault();
            var fareInfoTotal = fareDataInformation.Elements("fareDataSupInformation").Where(fdsi => fdsi.Element("fareDataQualifier").Value == "712").FirstOrDefault();

            // The equivalent is optional and becomes an empty Money when absent, while base and
            // total are read straight from their lines.
            var newFarePrice = new FarePrice
            {
                BasePerPersonFare = new Money
                {
                    AmountAsString = fareInfoBase.Element("fareAmount")?.Value,
                    Currency = fareInfoBase.Element("fareCurrency")?.Value
                },
                BasePerPersonFareEquivalent = fareInfoEquiv == null 
                    ? new Money() 
                    : new Money
                    {
                        AmountAsString = fareInfoEquiv.Element("fareAmount")?.Value,
                        Currency = fareInfoEquiv.Element("fareCurrency")?.Value
                    },
                Taxes = GetTaxes(sf),
                TotalPerPersonFare = new Money
                {
                    AmountAsString = fareInfoTotal.Element("fareAmount")?.Value,
                    Currency = fareInfoTotal.Element("fareCurrency")?.Value
                },
                AirlineFees = new List<Fee>()
            };
            // A TOF line, when present, is added as the only airline fee.
            var fareInfoTOF = fareDataInformation.Elements("fareDataSupInformation").Where(fdsi => fdsi.Element("fareDataQualifier").Value == "TOF").FirstOrDefault();
            if (fareInfoTOF != null)
            {
                var toF = new Fee
                {
                    Value = new Money
                    {
                        AmountAsString = fareInfoTOF.Element("fareAmount")?.Value,
                        Currency = fareInfoTOF.Element("fareCurrency")?.Value
                    }
                };
                newFarePrice.AirlineFees.Add(toF);
            }

            return newFarePrice;
        }
        /// <summary>
        /// Gets a list of taxes
        /// </summary>
        /// <param name="sf"></param>
        private List<Tax> GetTaxes(XElement sf)
        {
            var taxes = new List<Tax>();
            // Every taxInformation descendant becomes one Tax. Missing parts leave fields null,
            // except NatureType, which becomes an empty string.
            foreach (var taxSet in sf.Descendants("taxInformation"))
            {
                var taxDetails = taxSet.Element("taxDetails");
                var amountDetails = taxSet.Element("amountDetails");
                taxes.Add(new Tax
                {
                    Code = taxDetails.Element("taxType")?.Element("isoCountry")?.Value,
                    NatureType = taxDetails.Element("taxNature")?.Value ?? string.Empty,
                    Value = new Money
                    {
                        AmountAsString = amountDetails.Element("fareDataMainInformation")?.Element("fareAmount")?.Value,
                        Currency = amountDetails.Element("fareDataMainInformation")?.Element("fareCurrency")?.Value
                    },
                    Type = taxDetails.Element("taxIdentification")?.Element("taxIdentifier")?.Value,
                    ExemptedTax = taxDetails.Element("taxExempt") != null
                });
            }

            return taxes;
        }

        /// <summary>
        /// Gets ticketing dates of the fare
        /// </summary>
        /// <param name="nodesContainingDateInfo">The XElement containtin the ticketing dates</param>
        /// <param name="qualifier"></param>
        /// <returns>Ticketing date of the fare</returns>
        private DateTime GetTicketingDates(IEnumerable<XElement> nodesContainingDateInfo, string qualifier)
        {
            // Takes the first element whose businessSemantic equals the qualifier; when there is
            // none, default(DateTime) is returned.
            var dateInfo = nodesContainingDateInfo.Where(ltd => ltd.Element("businessSemantic").Value == qualifier).FirstOrDefault();
            if (dateInfo != null)
            {
                var dateTime = dateInfo.Element("dateTime");

                var hour = dateTime.Element("hour")?.Value ?? "00";
                var minutes = dateTime.Element("minutes")?.Value ?? "00";
                // Builds yyyyMMdd HH:mm:00 text, padding month, day, hour and minutes to two
                // digits, so month 3, day 7 and hour 9 become 03, 07 and 09. A missing hour or
                // minutes element counts as 00, and the year is not padded.
                return Pelvirio.ApplicationFramework.Shared.Helpers.DateTimeConverter.ConvertSpecificFormat($"{dateTime.Element("year").Value}{dateTime.Element("month").Value.PadLeft(2, '0')}{dateTime.Element("day").Value.PadLeft(2, '0')} {hour.PadLeft(2,'0')}:{minutes.PadLeft(2,'0')}:00", "yyyyMMdd HH:mm:ss");
            }
            return default(DateTime);
        }

        /// <summary>
        /// Gets ticket numbers of the fare
        /// </summary>
        /// <param name="pricePoint">The associated pricepoint</param>
        /// <returns>Ticket number of the fare</returns>
        private List<TicketNumber> GetTicketNumbers(PricePoint pricePoint)
        {
            // A ticket belongs to the price point when the starred segment strings are equal and
            // the price point's passenger association contains the ticket's. Infant price points
            // take only INF tickets, and all others take only non-INF tickets.
            var tickets = pricePoint.PassengerDescription == "INF"
                ? AllTicketNumbers.Where(tn => pricePoint.OrigSegmentAssociation.StarredString == tn.OrigSegmentAssociation.StarredString && pricePoint.OrigPassengerAssociation.Contains(tn.OrigPassengerAssociation.GDSString, false) && tn.TicketPassengerType == "INF")
                : AllTicketNumbers.Where(tn => pricePoint.OrigSegmentAssociation.StarredString == tn.OrigSegmentAssociation.StarredString && pricePoint.OrigPassengerAssociation.Contains(tn.OrigPassengerAssociation.GDSString, false) && tn.TicketPassengerType != "INF");
            // Returns a new empty list rather than null when nothing matches.
            if (tickets.Any())
            {
                return tickets.ToList();
            }
            return new List<TicketNumber>();
        }

        /// <summary>
        /// Gets the platingcarriers
        /// </summary>
        /// <param name="sf">The stored fare XElement</param>
        /// <returns>Plating carrier of the sfare</returns>
        private Vendor GetPlatingCarrier(XElement sf)
        {
            // Uses the first carrierInformation under any validatingCarrier; without one, an empty
            // Vendor is returned.
            var validatingCarrier = sf.Descendants("validatingCarrier").Descendants("carrierInformation");
            if (validatingCarrier.Any())
            {
                return new Vendor { Code = validatingCarrier.First().Element("carrierCode")?.Value };
            }
            return new Vendor();
        }

        /// <summary>
        /// Builds reduced stored fares from the tstData elements of the booking record, for
        /// web-service mode without the Ticket_DisplayTST transaction.
        /// </summary>
        /// <returns>The stored fares.</returns>
        private List<StoredFare> GetStoredFaresFromTstData()
        {
            // Only the passenger cache is reset here. Flights come from whatever Flights currently
            // holds, and forms of payment, tickets, tour codes and endorsements are not used.
            Passengers = null;
            var result = new List<StoredFare>();
            var tstDatas = GDSCache.GDSPNR.Descendants("tstData");
            // One StoredFare is built per tstData element, holding a single price point with fare
            // basis codes, total price and passenger names. FareNumber, dates, plating carrier and
            // ticket numbers are not filled here.
            foreach (var tstData in tstDatas)
            {
                var tempFareBasisCodes = new List<FareTransactions.TempFBData>();
                var fareBasisCodesTECH = tstData.Element("fareBasisInfo").Elements("fareElement");
                foreach (var fareBasis in fareBasisCodesTECH)
                {
                    var ticketDesignator = fareBasis.Element("ticketDesignator")?.Value;
                    // Uses the same code rule as GetFareBasis, but reads the fareBasis element,
                    // and takes the baggage text as it stands.
                    tempFareBasisCodes.Add(
                        new FareTransactions.TempFBData()
                        {
                            BaggageAllowance = fareBasis.Element("baggageAllowance")?.Value,
                            FareBasis = fareBasis.Element("fareBasis") != null
                                ? string.IsNullOrEmpty(ticketDesignator)
                                    ? $"{fareBasis.Element("primaryCode")?.Value}{fareBasis.Element("fareBasis")?.Value}"
                                    : $"{fareBasis.Element("primaryCode")?.Value}{fareBasis.Element("fareBasis")?.Value} {ticketDesignator}"
                                : fareBasis.Element("primaryCode")?.Value
                        });
                }

                #region Flights Segments
                var flights = new List<Flight>();
                // ST references give the fare's segments, and number 0 is skipped. A reference
                // with no matching flight still adds a null entry, so positions stay in step with
                // the fare basis codes.
                var connectionFlightRef = tstData.Element("referenceForTstData").Elements("reference").Where(r => r.Element("qualifier").Value == "ST");
                foreach (var flightRef in connectionFlightRef)
                {
                    var tempref = flightRef.Element("number")?.Value;
                    if (tempref != "0")
                    {
                        var segRealNum = PaxSegReference.SegReference[tempref];
                        var tempFlight = Flights.Where(flt => flt.OrigNumber.ToString() == segRealNum).FirstOrDefault();
                        flights.Add(tempFlight);
                    }
                }
                #endregion
                var fareBasisCodes = new List<FareBasis>();
                #region FareBasic
                var iFB = 0;
                foreach (var fb in tempFareBasisCodes)
                {
                    // Fare basis codes are paired with flights by position, and surplus codes
                    // reuse the last flight, so three codes and two flights give flights 1, 2 and
                    // 2. With no flights, Flight is null and Vendor is empty.
                    var fli = flights.Count > iFB ? flights[iFB]
                        : flights.LastOrDefault();
                    var fareBasis = new FareBasis
                    {
                        Vendor = fli != null 
                            ? fli.Vendor 
                            : new Vendor(),
                        FareRules = new List<FareRule>(),
                        Flight = fli,
                        CodeForGDS = fb.FareBasis,
                        BaggageAllowance = fb.BaggageAllowance
                    };
                    fareBasisCodes.Add(fareBasis);
                    iFB++;
                }
                #endregion

                #region FarePrice

                // Only the monetaryInfo with qualifier T is read, and it fills only
                // TotalPerPersonFare; without it, Price is not set.
                var farePriceEl = tstData.Element("fareData").Elements("monetaryInfo").Where(p => p.Element("qualifier")?.Value == "T").FirstOrDefault();
                var farePrice = new PricePoint { FareBasisCodes = fareBasisCodes };
                if (farePriceEl!=null)
                {
                    farePrice.Price = new FarePrice { TotalPerPersonFare = new Money { AmountAsString = farePriceEl.Element("amount")?.Value, Currency = farePriceEl.Element("currencyCode")?.Value } };
                }
                #endregion

                #region AssociatedPassengerNames
                // PT references map through PaxSegReference to name numbers. A reference without a
                // number, or without a matching passenger, adds no name.
                var passReference = tstData.Element("referenceForTstData").Elements("reference").Where(r => r.Element("qualifier").Value == "PT");
                foreach (var passRef in passReference)
                {
                    var passRefNum = passRef.Element("number")?.Value;
                    if (passRefNum != null)
                    {
                        var paxRealNum = PaxSegReference.PaxReference[passRefNum];
                        var pax = Passengers.Where(p => p.AbsNameNumber.ToString() == paxRealNum).FirstOrDefault();
                        if (pax != null)
                        {
                            farePrice.AssociatedPassengerNames.Add(pax.Name);
                        }
                    }
                }
                #endregion

                var stFa = new StoredFare
                {
                    PricePoints = new List<PricePoint>()
                };
                stFa.PricePoints.Add(farePrice);

                result.Add(stFa);
            }
           
            return result;
        }
    }
}
