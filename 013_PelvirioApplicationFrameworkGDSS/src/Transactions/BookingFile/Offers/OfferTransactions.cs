/*
 * Sabre offer lookups that report nothing. OffersExist always returns false and GetOffers returns
 * a new empty list without reading the booking cache.
 */
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Offers;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Offers;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.Offers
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
