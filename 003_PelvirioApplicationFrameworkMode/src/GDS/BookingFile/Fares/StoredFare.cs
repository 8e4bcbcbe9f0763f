/*
 * Aggregates a stored fare quote from its PricePoints: flights, totals, passenger counts by type
 * and routing are all derived from that list. Flights merges each price point's flights, dropping
 * repeats, and FareStartEndPairs, Routing, IsReturn and NumberOfSegments build on it.
 * FareMessages_Combined, FareStartEndPairs, Routing and OrigSegmentAssociation cache their first
 * result, so later changes to PricePoints or the message lists are not reflected; the other
 * derived properties recompute on every read. PricePoints is not created by the constructor and
 * must be set before any derived property is read.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.FormOfPayment;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Models.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares
{
    public class StoredFare : BaseModel
    {
        /// <summary>
        /// Backing caches for the lazily built properties below; each stays null until its getter
        /// first runs, and only Routing can be replaced through a setter.
        /// </summary>
        private List<string> _fareMessages_Combined;
        private List<FareStartEndPair> _fareStartEndPairs;
        private List<IATACode> _routing;
        private StarString _origSegmentAssociation;

        /// <summary>
        /// Passenger type codes counted as children; any PassengerDescription in neither this list
        /// nor InfantTypes is counted as an adult, including null or unknown codes.
        /// </summary>
        private string[] ChildTypes = new string[] { "C01", "C02", "C03", "C04", "C05", "C06", "C07", "C08", "C09", "C11", "C12", "APC", "CCA", "CHD", "CHR", "CNN", "CSB", "CVN", "DCD", "DNN", "ECH", "EMN", "ENN", "FBC", "FCP", "FCU", "FGC", "FHC", "FNN", "FNP", "GNN", "ICN", "INN", "JNN", "LNN", "LUN", "MDP", "MEC", "MIC", "MNN", "NBC", "NBU", "PNN", "SAC", "SUC", "TIN", "TNN", "UNN", "UNR", "VFN", "VNN", "WNN", "XNN", "YNN", "ZCO", "ZCU", "ZEC", "ZNN" };
        /// <summary>
        /// Passenger type codes counted as infants; Contains on the array matches exact,
        /// case-sensitive strings, and no code here also appears in ChildTypes.
        /// </summary>
        private string[] InfantTypes = new string[] { "API", "APS", "CNF", "ENF", "ENS", "FBI", "FGI", "FIP", "FIS", "FNF", "FSP", "GIF", "GIS", "GRI", "GRS", "ICF", "INF", "INR", "INS", "INX", "INY", "ISR", "ITF", "ITS", "JNF", "JNS", "LIF", "LNS", "MEA", "MIF", "MNF", "MNS", "MSS", "NBI", "NBS", "SNF", "SNS", "TIF", "TNF", "VFF", "WBI", "WBS", "ZEI", "ZUI" };

        #region Public Methods
        /// <summary>
        /// Creates the ticket and message lists so they can be appended to at once; PricePoints,
        /// FormOfPayment and Status start unset.
        /// </summary>
        public StoredFare() : base()
        {
            TicketNumbers = new List<TicketNumber>();
            FareMessages_Info = new List<string>();
            FareMessages_Warning = new List<string>();
        }
       
        #endregion

        #region Properties
        public string CalculatedFareType { get; set; }

        public string CorpAcctID { get; set; }

        public string FareEntry { get; set; }

        public List<string> FareMessages_Info { get; set; }

        public List<string> FareMessages_Warning { get; set; }

        public List<string> FareMessages_Combined
        {
            get
            {
                // Built once, warnings first and then info messages; messages added to either list
                // after the first read will not appear in the combined list.
                if (_fareMessages_Combined == null)
                {
                    _fareMessages_Combined = new List<string>();

                    if (FareMessages_Warning.Any())
                    {
                        _fareMessages_Combined.AddRange(FareMessages_Warning);
                    }

                    if (FareMessages_Info.Any())
                    {
                        _fareMessages_Combined.AddRange(FareMessages_Info);
                    }
                }

                return _fareMessages_Combined;
            }
        }

        /// <summary>
        /// Collapses the flights into fare components: a run of flights flagged TransitStop is
        /// joined with the flight after it, so a pair runs from the first flight's start to the
        /// last flight's end. For example A-B (transit stop), B-C, C-D give pairs A-C and C-D.
        /// </summary>
        public List<FareStartEndPair> FareStartEndPairs
        {
            get
            {
                if (_fareStartEndPairs == null)
                {
                    var retList = new List<FareStartEndPair>();
                    for (int i = 0; i < Flights.Count; i++)
                    {
                        var flt = Flights[i];
                        var startPoint = flt.StartPoint;
                        var startPointItemNumber = flt.OrigNumber;

                        // The inner loop advances the shared index i, so the outer loop resumes
                        // after the run; a transit stop on the final flight ends the run there
                        // because of the bounds check.
                        while ((i + 1) < Flights.Count && Flights[i].TransitStop)
                        { 
                            i++;
                        }

                        retList.Add(new FareStartEndPair()
                        {
                            StartPoint = startPoint,
                            StartPointItemNumber = startPointItemNumber,
                            EndPoint = Flights[i].EndPoint,
                            EndPointItemNumber = Flights[i].OrigNumber
                        });
                    }

                    _fareStartEndPairs = retList;
                }
                return _fareStartEndPairs;
            }
        }

        public int FareNumber { get; set; }

        /// <summary>
        /// Merges flights from all price points in order, keeping the first occurrence; Contains on
        /// a list calls only Equals, so a flight is skipped when == matches an earlier one,
        /// regardless of hash.
        /// </summary>
        public List<Flight> Flights
        {
            get
            {
                List<Flight> retFlight = new List<Flight>();

                PricePoints.ForEach((PricePoint pp) =>
                {
                    pp.Flights.ForEach(flt =>
                    {
                        if (!retFlight.Contains(flt, new Comparers.FlightComparer()))
                        {
                            retFlight.Add(flt);
                        }
                    });
                });

                return retFlight;
            }
        }

        public FOPBase FormOfPayment { get; set; }

        /// <summary>
        /// Adds each price point's passenger-multiplied total; the currency comes from the first
        /// price point alone, and an empty PricePoints list makes that index lookup throw.
        /// </summary>
        public Money GrandTotal
        {
            get
            {
                decimal total = new decimal();
                PricePoints.ForEach((PricePoint pp) =>
                {
                    total += pp.GrandTotal.Amount;
                });

                return new Money() { Amount = total, Currency = PricePoints[0].GrandTotal.Currency };
            }
        }

        /// <summary>
        /// Same summing as GrandTotal over each price point's taxes, again taking the currency from
        /// the first price point.
        /// </summary>
        public Money GrandTotalTaxes
        {
            get
            {
                decimal total = new decimal();
                PricePoints.ForEach((PricePoint pp) =>
                {
                    total += pp.GrandTotalTaxes.Amount;
                });

                return new Money() { Amount = total, Currency = PricePoints[0].GrandTotalTaxes.Currency };
            }
        }

        public bool IsBTFare { get; set; }

        public bool IsITFare { get; set; }

        public bool IsNetFare { get; set; }

        public bool IsReturn
        {
            get
            {
                // True when the first flight starts where the last one ends; for example A-B then
                // B-A gives true, and an empty flight list gives false.
                return Flights.Any() && Flights.First().StartPoint == Flights.Last().EndPoint;
            }
        }

        public string ItineraryType { get; set; }

        public DateTime LastDateToTicket { get; set; }

        public int NumberOfAdults
        {
            get
            {
                // Sums raw counts of price points whose code is in neither list, so a count of
                // zero adds nothing, unlike the one-passenger fallback in PricePoint totals.
                return PricePoints.Where(pp => !(ChildTypes.Contains(pp.PassengerDescription) || InfantTypes.Contains(pp.PassengerDescription))).Select(pp => pp.PassengerDescriptionCountOfPassengers).Sum();
            }
        }

        public int NumberOfChildren
        {
            get
            {
                // Sums counts for price points whose PassengerDescription is a ChildTypes code.
                return PricePoints.Where(pp => ChildTypes.Contains(pp.PassengerDescription)).Select(pp => pp.PassengerDescriptionCountOfPassengers).Sum();
            }
        }

        public int NumberOfInfants
        {
            get
            {
                // Sums counts for price points whose PassengerDescription is an InfantTypes code.
                return PricePoints.Where(pp => InfantTypes.Contains(pp.PassengerDescription)).Select(pp => pp.PassengerDescriptionCountOfPassengers).Sum();
            }
        }

        public int NumberOfPassengers
        {
            get
            {
                // Since no code is in both lists and adults are whatever is left, this equals the
                // sum of every price point's count.
                return NumberOfAdults + NumberOfChildren + NumberOfInfants;
            }
        }

        public int NumberOfSegments
        {
            get
            {
                // Counts merged flights after repeats are dropped, not the fare components from
                // FareStartEndPairs.
                return Flights.Count();
            }
        }

        public Vendor PlatingCarrier { get; set; }

        public List<PricePoint> PricePoints { get; set; }

        public DateTime QuotePerformed { get; set; }

        public List<IATACode> Routing
        {
            get
            {
                // Computed once from the merged flights via SegmentHelpers.GetFullRouting and
                // cached; assigning a value replaces the cache, and assigning null makes the next
                // read rebuild it.
                if (_routing == null)
                {
                    List<Segment> sl = new List<Segment>();
                    Flights.ForEach((Flight s) => { sl.Add(s); });
                    _routing = SegmentHelpers.GetFullRouting(sl);
                }
                return _routing;
            }

            set
            {
                _routing = value;
            }
        }

        public StarString OrigSegmentAssociation
        {
            get
            {
                // Joins every price point's segment references into one StarString in price point
                // order, using the first such price point's AndCharacter; stays null, and is
                // retried on each read, when no price point has an association.
                if (_origSegmentAssociation == null)
                {
                    var lPP = PricePoints.Where(pp => pp.OrigSegmentAssociation != null).ToList();
                    if (lPP.Any())
                    {
                        List<String> segList = new List<string>();
                        lPP.ForEach(pp =>
                        {
                            segList.AddRange(pp.OrigSegmentAssociation.ToArray());
                        });

                        _origSegmentAssociation = new StarString(lPP.First().OrigSegmentAssociation.AndCharacter, segList);
                    }
                }

                return _origSegmentAssociation;
            }
        }

        public Status Status { get; set; }

        public List<TicketNumber> TicketNumbers { get; set; }

        public string TourCode { get; set; }
        #endregion
    }
}
