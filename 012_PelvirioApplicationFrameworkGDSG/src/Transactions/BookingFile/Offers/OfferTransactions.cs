/*
 * Offer lookups that report no offers: OffersExist always returns false and GetOffers always
 * returns a new empty list, and neither reads the PNR.
 */
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Offers;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Offers;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.Offers
{
    public class OfferTransactions : IOfferTransactions
    {
        public bool OffersExist()
        {
            return false;
        }

        public List<Offer> GetOffers()
        {
            return new List<Offer>();
        }
    }
}
