/*
 * Describes one fee: its type, code and description, a Money value with its own list of taxes
 * (empty by default), a waiver flag and code, and how and how much was collected.
 */
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.General
{
    public class Fee : BaseModel
    {
        public string FeeType { get; set; }

        public string Code { get; set; }

        public string Description { get; set; }

        public string BankIdentificationNumber { get; set; }

        public Money Value { get; set; }

        public List<Tax> FeeTaxes { get; set; } = new List<Tax>();

        public bool FeeWaived { get; set; }

        public string WaiverCode { get; set; }

        public string CollectionMethod { get; set; }

        public Money AmountCollected { get; set; }
    }
}
