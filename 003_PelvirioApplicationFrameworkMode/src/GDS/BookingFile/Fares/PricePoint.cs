/*
 * Models one priced passenger type within a fare: the passenger names it applies to, endorsements,
 * several fare construction strings, fare basis codes and a FarePrice. Flights is derived from the
 * fare basis codes, and the grand totals multiply per-person amounts by the passenger count. The
 * constructor creates the endorsement and passenger-name lists, but FareBasisCodes and Price start
 * unset and must be assigned before Flights or the totals are read.
 */
using Pelvirio.ApplicationFramework.Models.General;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares
{
    public class PricePoint : BookingFileItem
    {
        public PricePoint() : base()
        {
            Endorsements = new List<FareEndorsement>();
            AssociatedPassengerNames = new List<PassengerName>();
        }

        #region Properties
        public List<PassengerName> AssociatedPassengerNames { get; set; }

        public List<FareEndorsement> Endorsements { get; set; }

        public string FareConstruction { get; set; }

        public string FareConstructionSelling { get; set; }

        public string FareConstructionSellingStructured { get; set; }

        public string FareConstructionNetFare { get; set; }

        public string FareConstructionNetFareStructured { get; set; }

        public string FareConstructionTicketAudit { get; set; }

        public string FareConstructionTicketAuditStructured { get; set; }

        public string FareConstructionTicketPassenger { get; set; }

        public string FareConstructionTicketPassengerStructured { get; set; }

        public List<FareBasis> FareBasisCodes { get; set; }

        public List<Segments.Flight> Flights
        {
            get
            {
                // Built fresh on each read from FareBasisCodes, keeping their order and skipping
                // codes with no flight; if two codes point at the same flight, it is added twice.
                List<Segments.Flight> retFlights = new List<Segments.Flight>();
                FareBasisCodes.ForEach((FareBasis fbc) =>
                {
                    if (fbc.Flight != null)
                    {
                        retFlights.Add(fbc.Flight);
                    }
                });
                return retFlights;
            }
        }

        public Money GrandTotal
        {
            get
            {
                // A count of zero or less is treated as one passenger, so a price point with no
                // count still yields its per-person total; for example 3 passengers at 200.00 give
                // 600.00.
                int numPax = PassengerDescriptionCountOfPassengers > 0 ? PassengerDescriptionCountOfPassengers : 1;
                return new Money() { Amount = (Price.TotalPerPersonFare.Amount * numPax), Currency = Price.TotalPerPersonFare.Currency };
            }
        }

        public Money GrandTotalTaxes
        {
            get
            {
                // Same passenger fallback as GrandTotal, applied to per-person taxes, with the
                // currency taken from the taxes amount.
                int numPax = PassengerDescriptionCountOfPassengers > 0 ? PassengerDescriptionCountOfPassengers : 1;
                return new Money() { Amount = (Price.TotalPerPersonTaxes.Amount * numPax), Currency = Price.TotalPerPersonTaxes.Currency };
            }
        }

        public FarePrice Price { get; set; }

        public string PassengerDescription { get; set; }

        /// <summary>
        /// Multiplier for the grand totals here and the figure StoredFare sums per passenger type;
        /// values of zero or below count as one only in the totals.
        /// </summary>
        public int PassengerDescriptionCountOfPassengers { get; set; }

        public string QuoteType { get; set; }
		#endregion
	}
}
