/*
 * Groups a bag allowance and fare basis code with their disclosures and with StarString passenger
 * and segment associations. The disclosures list starts empty.
 */
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.General
{
    public class BaggageAllowance
    {
        private string _paxType = string.Empty;

        public string BagAllowance { get; set; }

        public string FareBasisCode { get; set; }

        public List<BaggageDisclosure> BaggageDisclosures { get; set; } = new List<BaggageDisclosure>();

        public StarString PassengerAssociation { get; set; }

        public string PassengerType
        {
            // Reads "ADT" whenever the stored type is null or empty, so assigning either value
            // brings back that default.
            get => !string.IsNullOrEmpty(this._paxType) ? this._paxType : "ADT";
            set => this._paxType = value;
        }

        public int PassengerTypeCount { get; set; }

        public StarString SegmentAssociation { get; set; }
    }
}
