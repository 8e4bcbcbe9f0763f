/*
 * Declares a bool check for offers and a read returning them as a list of Offer.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Offers;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Offers
{
    public interface IOfferTransactions
    {
        bool OffersExist();
        List<Offer> GetOffers();
    }
}
