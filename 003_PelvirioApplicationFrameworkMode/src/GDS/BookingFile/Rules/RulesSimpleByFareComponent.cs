/*
 * Groups one fare component's simplified rules by category: changes and refunds as extended
 * entries, and advance reservation and ticketing, minimum stay and maximum stay as basic entries.
 * Every category list starts empty, so callers can add to it without null checks. FareComponent
 * starts as null.
 */
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Rules
{
    public class RulesSimpleByFareComponent
    {
        public RuleSimpleComponent FareComponent { get; set; }
        public List<RuleSimpleCategoryExtended> ChangesCategory { get; set; } = new List<RuleSimpleCategoryExtended>();
        public List<RuleSimpleCategoryExtended> RefundsCategory { get; set; } = new List<RuleSimpleCategoryExtended>();
        public List<RuleSimpleCategoryBasic> AdvResTktCategory { get; set; } = new List<RuleSimpleCategoryBasic>();
        public List<RuleSimpleCategoryBasic> MinStayCategory { get; set; } = new List<RuleSimpleCategoryBasic>();
        public List<RuleSimpleCategoryBasic> MaxStayCategory { get; set; } = new List<RuleSimpleCategoryBasic>();
    }
}
