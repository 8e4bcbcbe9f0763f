/*
 * Describes one fare basis in a booking file: its GDS code, display code, brand, validity dates,
 * rules, baggage disclosures and the flight and vendor it applies to. CodeForDisplay falls back to
 * CodeForGDS when no display code is set. BrandName and FareBrandName share one stored value.
 * BaggageDisclosures starts empty, but FareRules is null until assigned.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using System;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares
{
    public class FareBasis : BookingFileItem
    {
        public string AdvancedPurchase { get; set; }
        public string BaggageAllowance { get; set; }                   //amadeus only?
        public bool ChildOverwrite { get; set; }                       //amadeus only
        public string CodeForGDS { get; set; }                         //short; GDS-specific. eg. Y26A. what the GDS system will recognise.
        private string _codeForDisplay;                                //attribute
        /// <summary>
        /// An unset or empty display code returns CodeForGDS. For example, with CodeForGDS "Y26A"
        /// and CodeForDisplay set to "", the getter returns "Y26A". Setting null also clears any
        /// display override.
        /// </summary>
        public string CodeForDisplay
        {
            get
            {
                if (string.IsNullOrEmpty(_codeForDisplay))
                {
                    return CodeForGDS;
                }
                else
                {
                    return _codeForDisplay;
                }
            }
            set
            {
                _codeForDisplay = value;
            }
        }
        public string FareBrandName { get; set; }                      //Airline specific fare family
        /// <summary>
        /// Alias with no storage of its own: reading or writing BrandName reads or writes
        /// FareBrandName.
        /// </summary>
        public string BrandName { get => FareBrandName; set => FareBrandName = value; }
        public List<FareRule> FareRules { get; set; }                  //schema: RulesFareRules, AdditionalFullFareRuleText(., if ota ns2)
        public Flight Flight { get; set; }
        public string MinMax { get; set; }
        public DateTime NotValidBefore { get; set; }                   //Amadeus only - AP15MAR16
        public DateTime NotValidAfter { get; set; }                    //Amadeus only - AP15MAR16
        public string TicketDesignator { get; set; }
        public Vendor Vendor { get; set; }
        public List<BaggageDisclosure> BaggageDisclosures { get; set; } = new List<BaggageDisclosure>();
    }
}
