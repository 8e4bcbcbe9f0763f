/*
 * Holds a rule date as a code, a description and a DateTime value.
 */
using System;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Rules
{
    public class RuleSimpleDate
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public DateTime DateTimeInfo { get; set; }
    }
}
