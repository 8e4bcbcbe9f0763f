/*
 * Declares special meal reads, with no argument or with a caller-supplied list of Passenger, both
 * returning SpecialMeal lists.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile
{
    public interface IMealTransactions
    {
        List<SpecialMeal> GetSpecialMeals();
        List<SpecialMeal> GetSpecialMeals(List<Passenger> passengers);
    }
}
