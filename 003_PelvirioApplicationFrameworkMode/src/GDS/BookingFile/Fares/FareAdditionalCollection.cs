/*
 * Holds the total of an additional collection with its tax breakdown. Taxes starts as an empty
 * list and TotalAmount starts as null.
 */
using Pelvirio.ApplicationFramework.Models.General;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares
{
    public class FareAdditionalCollection
    {
        public Money TotalAmount { get; set; }
        public List<Tax> Taxes { get; set; } = new List<Tax>();
    }
}
