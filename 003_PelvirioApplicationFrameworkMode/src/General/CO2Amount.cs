/*
 * Holds one decimal CO2 amount with its unit string, its start and end points, its cabin type and
 * an overall-total flag.
 */
namespace Pelvirio.ApplicationFramework.Models.General
{
    public class CO2Amount
    {
        public string StartPoint { get; set; }

        public string EndPoint { get; set; }

        public string CabinType { get; set; }

        public decimal Amount { get; set; }

        public string AmountMeasure { get; set; }

        public bool IsGDSOverallTotal { get; set; }
    }
}
