/*
 * Reads stored fare quotes out of the cached XML in GDSCache.GDSFares and GDSCache.GDSPNR and
 * turns them into fare model objects. GetFaresSimple builds a lighter FareSimple list from the
 * PNR's stored quote displays. The GetStoredFares overloads first reset or supply the flight list,
 * then all run GetStoredFaresInternal, which walks each FareNumInfo and hands off to helpers for
 * price points, fare bases, prices, taxes, ticket numbers and tour code. Flights and Passengers
 * load lazily from FlightTransactions and PassengerTransactions on first read and stay cached in
 * fields, so every helper on one instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using Pelvirio.ApplicationFramework.Shared;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.GDS.Galileo.Helpers;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.Segments;
using DalmeVia;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.Fares
{
    /// <summary>
    /// Holds lazily cached flight and passenger lists, so one instance carries state between calls;
    /// clearing Flights (or setting it) is how the public entry points control which flights fare
    /// bases link to.
    /// </summary>
    public class FareTransactions : Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Fares.IFareTransactions
    {
        /// <summary>
        /// Only consulted while _flights is null, so it must be set before the first Flights read
        /// after the list has been cleared.
        /// </summary>
        private bool NeedDetailedFlights; // used to optimize back end SOA calls
        private List<Flight> _flights;
        private List<Passenger> _passengers;
        /// <summary>
        /// Loads on first read and keeps the result; assigning null forces a fresh load on the next
        /// read, using the detailed or basic flight call according to NeedDetailedFlights.
        /// </summary>
        public List<Flight> Flights
        {
            get
            {
                if (_flights == null)
                {
                    var obj = new FlightTransactions();

                    if (NeedDetailedFlights)
                    {
                        _flights = obj.GetFlightsFromBookingFileDetailed();
                    }
                    else
                    {
                        _flights = obj.GetFlightsFromBookingFile();
                    }
                    obj = null;
                }
                return _flights;
            }
            set
            {
                _flights = value;
            }
        }

        /// <summary>
        /// Loaded on first read with the basic passenger call; only GetTicketNumbers reads it, and
        /// only when a ticket entry has no AbsNameNum.
        /// </summary>
        public List<Passenger> Passengers
        {
            get
            {
                if (_passengers == null)
                {
                    var obj = new PassengerTransactions();

                    _passengers = obj.GetPassengersBasic();
                    obj = null;
                }
                return _passengers;
            }
            set
            {
                _passengers = value;
            }
        }

        /// <summary>
        /// True when at least one FareNumInfo holds a FareGuarCode whose value is neither "X" nor
        /// "I"; an empty fares cache gives false.
        /// </summary>
        public bool StoredFaresExist()
        {
            return GDSCache.GDSFares.Descendants("FareNumInfo").Any(fni => fni.Descendants("AdditionalPsgrFareInfo").Descendants("FareGuarCode")
                                                                              .Any(fgc => fgc.Value != "X" && fgc.Value != "I"));
        }

        public List<FareSimple> GetFaresSimple()
        {
            List<FareSimple> allFares = new List<FareSimple>();
            // Any stored quote display that contains an ErrText element anywhere inside it is
            // skipped entirely.
            IEnumerable<XElement> Fares = GDSCache.GDSPNR.Descendants("DocProdDisplayStoredQuote").Where(f => !f.Descendants("ErrText").Any());
            var ownerFarePlusTicketingDate = GDSCache.GDSPNR.Descendants("PNRBFRetrieve").Descendants("TkArrangement").Descendants("Text").Select(tktdate => tktdate);
            // A default DateTime, equal to DateTime.MinValue, stays in place when there is no
            // ticketing arrangement text or the pattern finds no date; the same value is then
            // given to every fare.
            DateTime ownerPlusFareTicketingDate = new DateTime();

            if (ownerFarePlusTicketingDate.Any())
            {
                // Only the first Text element is examined; the configured pattern picks out a date
                // token, which is parsed with the ddMMMyy layout, so a token like 05JAN25 is read
                // as day, month abbreviation, two-digit year.
                Match m = Regex.Match(ownerFarePlusTicketingDate.FirstOrDefault().Value, ZENMETRAConfigHelper.RegExFromSOA("Travelport_DateInddMMMyyFormat"));

                if (m.Success)
                {
                    ownerPlusFareTicketingDate = DateTimeConverter.ConvertSpecificFormat(m.Value, "ddMMMyy");
                }
            }

            foreach (XElement fare in Fares)
            {
                XElement genQuoteDetails = fare.Descendants("GenQuoteDetails").FirstOrDefault();

                // Segment associations come from AssocSegs and passenger associations from the
                // AdditionalPsgrFareInfo entries of this quote.
                AssociationsConverter associations = new AssociationsConverter(fare.Descendants("AssocSegs").ToList(), fare.Descendants("AdditionalPsgrFareInfo").ToList());

                // The fare number is taken from the first FareNum, and the plating carrier code is
                // an empty string when no PlatingAirVMod exists; TotAmt, TotCurrency and TotDecPos
                // must be present, while QuoteType may be absent.
                FareSimple newFare = new FareSimple
                {
                    OrigData = "NotSure",
                    OrigNumber = Convert.ToInt32(fare.Descendants("FareNumInfo").Descendants("FareNumAry").Elements("FareNum").FirstOrDefault().Value),
                    OrigPassengerAssociation = associations.Passengers,
                    OrigSegmentAssociation = associations.Segments,
                    TicketNumber = new List<TicketNumber>(),
                    PlatingCarrier = new Vendor() { Code = fare.Descendants("PlatingAirVMod").Any() ? fare.Descendants("PlatingAirVMod").Elements("AirV").FirstOrDefault().Value : "" },
                    QuoteType = genQuoteDetails.Element("QuoteType")?.Value,
                    Amount = new Money(genQuoteDetails.Element("TotAmt").Value, genQuoteDetails.Element("TotCurrency").Value, genQuoteDetails.Element("TotDecPos").Value, false),
                    TicketDate = ownerPlusFareTicketingDate
                };

                // Uses the first GenQuoteDetails whose LastTkDt is non-empty and falls back to
                // DateTime.MinValue; every GenQuoteDetails must still contain a LastTkDt element
                // for the check to run.
                newFare.LastDateToTicket = fare.Descendants("GenQuoteDetails").Any(s => !string.IsNullOrEmpty(s.Element("LastTkDt").Value)) ? DateTimeConverter.ConvertLongHostFormat(fare.Descendants("GenQuoteDetails").First(d => !string.IsNullOrEmpty(d.Element("LastTkDt").Value)).Element("LastTkDt").Value, string.Empty) : DateTime.MinValue;

                // The status code is the FareGuarCode of the first AdditionalPsgrFareInfo only.
                newFare.Status = new Status
                {
                    Code = fare.Descendants("AdditionalPsgrFareInfo").First().Element("FareGuarCode").Value,
                    Type = Status.StatusType.Special
                };

                // Each TkNum becomes one ticket: for 1251234567890 the first three characters give
                // 125 and the rest 1234567890, while an empty TkNum yields empty parts; the status
                // comes from the sibling Status element.
                foreach (var item in fare.Descendants("AdditionalPsgrFareInfo").Elements("TkNum"))
                {
                    newFare.TicketNumber.Add(new TicketNumber
                    {
                        AirlineTicketCode = item.Value.Length > 0 ? item.Value.Substring(0, 3) : "",
                        TicketTenDigitNumber = item.Value.Length > 0 ? item.Value.Substring(3) : "",
                        TicketNumberStatusInternalUseOnly = item.Parent.Element("Status").Value
                    });
                }

                allFares.Add(newFare);
            }

            return allFares;
        }

        /// <summary>
        /// Clears any cached flights and selects the basic flight load, which happens later when
        /// GetFareBasis first reads Flights.
        /// </summary>
        public List<StoredFare> GetStoredFares()
        {
            Flights = null;
            NeedDetailedFlights = false;
            return GetStoredFaresInternal();
        }

        /// <summary>
        /// Same as the parameterless overload, but the caller chooses whether the lazy flight load
        /// uses the detailed call.
        /// </summary>
        public List<StoredFare> GetStoredFares(bool needDetailedFlights)
        {
            Flights = null;
            NeedDetailedFlights = needDetailedFlights;
            return GetStoredFaresInternal();
        }

        /// <summary>
        /// Uses the caller's list without touching NeedDetailedFlights; passing null falls back to
        /// a lazy load with whatever flag value is already set.
        /// </summary>
        public List<StoredFare> GetStoredFares(List<Flight> flights)
        {
            Flights = flights;
            return GetStoredFaresInternal();
        }

        /// <summary>
        /// One StoredFare per FareNumInfo that has at least one GenQuoteDetails; FareNumInfo
        /// elements without pricing are skipped.
        /// </summary>
        private List<StoredFare> GetStoredFaresInternal()
        {
            var ret = new List<StoredFare>();

            foreach (XElement fare in GDSCache.GDSFares.Descendants("FareNumInfo"))
            {
                var prices = fare.Descendants("GenQuoteDetails");

                if (prices.Any())
                {
                    string tktDt = string.Empty;
                    // The ticketing deadline prefers the first non-empty TrueLastDtToTckt, then
                    // the first non-empty LastTkDt; if both are absent tktDt stays empty and
                    // LastDateToTicket becomes DateTime.MinValue.
                    var lastestTruePricing = prices.Where(e => !string.IsNullOrEmpty(e.Element("TrueTcktDate")?.Element("TrueLastDtToTckt")?.Value));
                    if (lastestTruePricing.Any())
                    {
                        tktDt = lastestTruePricing.First().Element("TrueTcktDate").Element("TrueLastDtToTckt").Value;
                    }
                    else
                    {
                        var lastestPricing = prices.Where(e => !string.IsNullOrEmpty(e.Element("LastTkDt")?.Value));
                        if (lastestPricing.Any())
                        {
                            tktDt = lastestPricing.First().Element("LastTkDt").Value;
                        }
                    }

                    // Quote date and tour code come from the first GenQuoteDetails only, while
                    // price points cover every GenQuoteDetails of the fare.
                    StoredFare newFare = new StoredFare
                    {
                        FareNumber = Convert.ToInt32(fare.Descendants("FareNumAry").First().Element("FareNum").Value),
                        QuotePerformed = DateTimeConverter.ConvertLongHostFormat(prices.First().Element("QuoteDt").Value, string.Empty),
                        LastDateToTicket = String.IsNullOrEmpty(tktDt) ? DateTime.MinValue : DateTimeConverter.ConvertLongHostFormat(tktDt, string.Empty),
                        Status = new Status
                        {
                            Code = fare.Descendants("AdditionalPsgrFareInfo").First().Element("FareGuarCode").Value,
                            Type = Status.StatusType.Special
                        },
                        PricePoints = GetPricePoints(fare, prices),
                        TicketNumbers = GetTicketNumbers(fare),
                        TourCode = GetTourCode(prices.First()),
                        PlatingCarrier = new Vendor() { Code = fare.Descendants("PlatingAirVMod").Any() ? fare.Descendants("PlatingAirVMod").Elements("AirV").FirstOrDefault().Value : "" },
                    };

                    // A fare counts as net when its guarantee code is "A" or "Z", or when any tour
                    // code was found.
                    if (newFare.Status.Code == "A" || newFare.Status.Code == "Z" || !string.IsNullOrEmpty(newFare.TourCode))
                    {
                        newFare.IsNetFare = true;
                    }

                    // The IT and BT flags are only assigned when the first pricing has
                    // ExtendedQuoteInformation; otherwise they keep the StoredFare defaults, and a
                    // missing FareIT or FareBT gives false.
                    var td = prices.First().Element("ExtendedQuoteInformation");
                    if (td != null)
                    {
                        newFare.IsITFare = (td.Element("FareIT")?.Value == "Y");
                        newFare.IsBTFare = (td.Element("FareBT")?.Value == "Y");
                    }

                    newFare.FormOfPayment = FOPConverter.ExtractFOPFromXML(fare, true);
                    // FareEntry is null when the stored quote modifier or its data element is
                    // absent.
                    newFare.FareEntry = fare.Element("StoredQuoteModifier")?.Element("StoredQuoteModifierdata")?.Value;

                    ret.Add(newFare);
                }
            }

            return ret;
        }

        /// <summary>
        /// Builds one PricePoint per GenQuoteDetails; endorsements and fare constructions are
        /// searched across the whole fare, so each price point of a fare receives the same values.
        /// </summary>
        private List<PricePoint> GetPricePoints(XElement fare, IEnumerable<XElement> prices)
        {
            var ret = new List<PricePoint>();

            foreach (XElement price in prices)
            {
                // The passenger side of the association uses only the ApplesToAry of this pricing,
                // which is what lets each price point map to its own passengers.
                AssociationsConverter associations = new AssociationsConverter(fare.Descendants("AssocSegs").ToList(), price.Descendants("AgntEnteredPsgrDescInfo").Descendants("ApplesToAry").ToList());

                // The passenger count is the number of AppliesTo entries; for two AppliesTo
                // entries under ApplesToAry the count is 2.
                var temp = new PricePoint
                {
                    Price = GetFarePrice(price),
                    PassengerDescription = price.Descendants("AgntEnteredPsgrDescInfo").First().Element("AgntEnteredPsgrDesc").Value,
                    PassengerDescriptionCountOfPassengers = price.Descendants("AgntEnteredPsgrDescInfo").Descendants("ApplesToAry").Descendants("AppliesTo").Count(),
                    FareBasisCodes = GetFareBasis(price, fare.Descendants("AssocSegs")),
                    OrigPassengerAssociation = associations.Passengers,
                    OrigSegmentAssociation = associations.Segments,
                    QuoteType = price.Element("QuoteType")?.Value
                };

                // Each InfoMsg becomes an endorsement holding its Text and its UniqueKey converted
                // to an integer, which must therefore be numeric.
                foreach (XElement infoMessage in fare.Descendants("InfoMsg").ToList())
                {
                    temp.Endorsements.Add(new FareEndorsement
                    {
                        OrigData = infoMessage.Element("Text").Value,
                        OrigNumber = Convert.ToInt32(infoMessage.Element("UniqueKey").Value)
                    });
                }

                // Each of the nine fare construction variants is taken from its first matching
                // element only and is left unset when that element is absent.
                if (fare.Descendants("FareConstruction").Any())
                {
                    temp.FareConstruction = fare.Descendants("FareConstruction").First().Element("FareConstructText").Value;
                }

                if (fare.Descendants("SellFareConstruct").Any())
                {
                    temp.FareConstructionSelling = fare.Descendants("SellFareConstruct").First().Element("FareConstruction").Value;
                }

                if (fare.Descendants("NetFareConstruct").Any())
                {
                    temp.FareConstructionNetFare = fare.Descendants("NetFareConstruct").First().Element("FareConstruction").Value;
                }

                if (fare.Descendants("TkAuditFareConstruct").Any())
                {
                    temp.FareConstructionTicketAudit = fare.Descendants("TkAuditFareConstruct").First().Element("FareConstruction").Value;
                }

                if (fare.Descendants("TkPsgrFareConstruct").Any())
                {
                    temp.FareConstructionTicketPassenger = fare.Descendants("TkPsgrFareConstruct").First().Element("FareConstruction").Value;
                }

                if (fare.Descendants("SellStructFareConstruct").Any())
                {
                    temp.FareConstructionSellingStructured = fare.Descendants("SellStructFareConstruct").First().Element("FareConstruction").Value;
                }

                if (fare.Descendants("NetStructFareConstruct").Any())
                {
                    temp.FareConstructionNetFareStructured = fare.Descendants("NetStructFareConstruct").First().Element("FareConstruction").Value;
                }

                if (fare.Descendants("TkAuditStructFareConstruct").Any())
                {
                    temp.FareConstructionTicketAuditStructured = fare.Descendants("TkAuditStructFareConstruct").First().Element("FareConstruction").Value;
                }

                if (fare.Descendants("TkPsgrStructFareConstruct").Any())
                {
                    temp.FareConstructionTicketPassengerStructured = fare.Descendants("TkPsgrStructFareConstruct").First().Element("FareConstruction").Value;
                }

                ret.Add(temp);
            }

            return ret;
        }

        /// <summary>
        /// One FareBasis per SegRelatedInfo; RelSegNum is a 1-based position in AssocSegs that is
        /// translated to the booking segment number, so RelSegNum 2 reads the second AssocSegs
        /// entry, and if its SegNum is 3 the flight with OrigNumber 3 is linked.
        /// </summary>
        private List<FareBasis> GetFareBasis(XElement price, IEnumerable<XElement> assocSegs)
        {
            var ret = new List<FareBasis>();

            foreach (XElement fareBasis in price.Descendants("SegRelatedInfo"))
            {
                int actRelativeSegmentNumber = Convert.ToInt32(fareBasis.Element("RelSegNum").Value),
                    actSegNum = Convert.ToInt32(assocSegs.ElementAt(actRelativeSegmentNumber - 1).Element("SegNumAry").Element("SegNum").Value);

                // Empty validity dates become DateTime.MinValue, and Flight is null when no cached
                // flight has the matching number; reading Flights here is what triggers the lazy
                // flight load.
                var curFB = new FareBasis
                {
                    BaggageAllowance = fareBasis.Element("BagInfo").Value,
                    CodeForGDS = fareBasis.Element("FIC").Value,
                    NotValidAfter = !string.IsNullOrEmpty(fareBasis.Element("NotValidAfterDt").Value) ? DateTimeConverter.ConvertLongHostFormat(fareBasis.Element("NotValidAfterDt").Value, string.Empty) : DateTime.MinValue,
                    NotValidBefore = !string.IsNullOrEmpty(fareBasis.Element("NotValidBeforeDt").Value) ? DateTimeConverter.ConvertLongHostFormat(fareBasis.Element("NotValidBeforeDt").Value, string.Empty) : DateTime.MinValue,
                    Flight = Flights.Where(flt => flt.OrigNumber == actSegNum).FirstOrDefault(),
                    TicketDesignator = fareBasis.Element("TkDesignator")?.Value
                };

                // The stopover flag is written onto the flight taken from the shared Flights list,
                // so a later fare basis for the same segment overwrites it.
                if (curFB.Flight != null)
                {
                    curFB.Flight.TransitStop = fareBasis.Element("Stopover").Value == "X";
                }

                // Brand data is matched by fare basis code, and only the first BrandInformation
                // with the same FIC is used.
                var brandifo = price.Descendants("BrandInformation").Where(b => b.Element("FIC")?.Value == curFB.CodeForGDS).FirstOrDefault();

                if (brandifo != null)
                {
                    curFB.BrandName = brandifo.Element("BrandName")?.Value;
                }

                ret.Add(curFB);
            }

            return ret;
        }

        /// <summary>
        /// Base, equivalent and total per-person amounts are always read; the net amounts are only
        /// filled when extended quote information exists.
        /// </summary>
        private FarePrice GetFarePrice(XElement price)
        {
            FarePrice ret = new FarePrice
            {
                BasePerPersonFare = new Money(price.Element("BaseFareAmt").Value, price.Element("BaseFareCurrency").Value, price.Element("BaseDecPos").Value, false),
                BasePerPersonFareEquivalent = new Money(price.Element("EquivAmt").Value, price.Element("EquivCurrency").Value, price.Element("EquivDecPos").Value, false),
                TotalPerPersonFare = new Money(price.Element("TotAmt").Value, price.Element("TotCurrency").Value, price.Element("TotDecPos").Value, false),
                Taxes = GetTaxes(price)
            };

            if (price.Descendants("ExtendedQuoteInformation").Any())
            {
                var first = price.Element("ExtendedQuoteInformation");
                ret.BasePerPersonFareNet = new Money(first.Element("NetFareAmt").Value, first.Element("NetFareCrncy").Value, first.Element("NetFareNumDecs").Value, false);
                ret.BasePerPersonFareEquivalentNet = new Money(first.Element("EquivNetFareAmt").Value, first.Element("EquivNetFareCrcy").Value, first.Element("EquivNumDecs").Value, false);
                ret.TotalPerPersonFareNet = new Money(first.Element("TotNetAmt").Value, first.Element("TotNetCrcy").Value, first.Element("TotNetNumDecs").Value, false);
            }

            return ret;
        }

        /// <summary>
        /// Each TaxData amount is kept as text; any amount containing EXEMPT, or exactly EMPT,
        /// becomes "0" and is flagged as exempt.
        /// </summary>
        private List<Tax> GetTaxes(XElement price)
        {
            var ret = new List<Tax>();

            foreach (XElement tax in price.Elements("TaxDataAry").Descendants("TaxData"))
            {
                string AmtTag = tax.Element("Amt").Value;
                bool IsExempted = AmtTag.Contains("EXEMPT") || AmtTag == "EMPT";

                // Currency and decimal places come from the pricing total, not from the tax, and
                // Number is the 1-based position among sibling TaxData elements, so the third tax
                // gets 3.
                ret.Add(new Tax
                {
                    Code = tax.Element("Country").Value,
                    Value = new Money
                    {
                        AmountAsString = IsExempted ? "0" : AmtTag,
                        Currency = price.Element("TotCurrency").Value,
                        NumDecimalPlacesForCurrency = Convert.ToInt32(price.Element("TotDecPos").Value)
                    },
                    Number = tax.ElementsBeforeSelf().Count() + 1,
                    ExemptedTax = IsExempted
                });
            }

            return ret;
        }

        /// <summary>
        /// Only AdditionalPsgrFareInfo entries with a non-empty TkNum produce tickets.
        /// </summary>
        private List<TicketNumber> GetTicketNumbers(XElement fare)
        {
            var ret = new List<TicketNumber>();

            foreach (XElement item in fare.Descendants("AdditionalPsgrFareInfo").Where(s => !string.IsNullOrEmpty(s.Element("TkNum").Value)))
            {
                // Built from all ticketed entries of the fare, so every ticket of the same fare
                // receives the same segment association.
                AssociationsConverter associations = new AssociationsConverter(fare.Descendants("AssocSegs").ToList(), fare.Descendants("AdditionalPsgrFareInfo").Where(s => !string.IsNullOrEmpty(s.Element("TkNum").Value)));

                // The ticket number splits on '-', so 1251234567890-91 yields airline code 125,
                // number 1234567890 and conjunction end 91.
                string[] TkNum = item.Element("TkNum").Value.Split('-');
                string AbsNameNum = item.Element("AbsNameNum").Value;

                // When the absolute name number is blank, the passenger is found in the lazily
                // loaded Passengers list by LNameNum and PsgrNum, and that passenger's absolute
                // number is used.
                if(string.IsNullOrEmpty(AbsNameNum)) {
                    AbsNameNum = Pelvirio.ApplicationFramework.GDS.Galileo.Helpers.PassengerFinder.FindMatchingPassenger(Passengers, item.Element("LNameNum").Value, item.Element("PsgrNum").Value).AbsNameNumber.ToString();
                }

                ret.Add(new TicketNumber
                {
                    AirlineTicketCode = TkNum[0].Substring(0, 3),
                    TicketTenDigitNumber = TkNum[0].Substring(3),
                    TicketConjunctionEndRange = TkNum.Length > 1 ? TkNum[1] : string.Empty,
                    OrigPassengerAssociation = new StarString(GDSCache.AssociationsAndCharacter, AbsNameNum),
                    OrigSegmentAssociation = associations.Segments,
                    TicketNumberStatusInternalUseOnly = item.Element("Status").Value
                });
            }

            return ret;
        }

        /// <summary>
        /// ITNum is preferred and must exist as an element; an empty ITNum falls back to TourCode,
        /// and the empty ITNum value is returned when TourCode is absent.
        /// </summary>
        private string GetTourCode(XElement price)
        {
            var ret = price.Element("ITNum").Value;

            if (string.IsNullOrEmpty(ret))
            {
                var temp = price.Element("TourCode");

                if (temp != null)
                {
                    ret = temp.Value;
                }
            }

            return ret;
        }
    }
}
