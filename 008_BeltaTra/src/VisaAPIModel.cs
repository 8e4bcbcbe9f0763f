/*
 * Plain data holder for a visa request, with no behaviour of its own: the traveller, their
 * passport, destination and travel date, plus account and booking identifiers.
 */
using System;

namespace BeltaTra
{
    public class VisaAPIModel
    {
        public string GDSID { get; set; }
        public string GDS { get; set; }
        public string AccountNo { get; set; }
        public string Nationality { get; set; }
        public string Residency { get; set; }
        public string Destination { get; set; }
        public string TravelReason { get; set; }
        public string PaxName { get; set; }
        /// <summary>
        /// These dates are non-nullable DateTime, so any date left unset reads as
        /// DateTime.MinValue, never null.
        /// </summary>
        public DateTime PaxDOB { get; set; }
        public string PassportNumber { get; set; }
        public DateTime PassportExpiry { get; set; }
        public DateTime DateOfTravel { get; set; }
        public string PaxEmail { get; set; }
        public string PaxPhone { get; set; }

        public string Ref1 { get; set; }
        public string LatestVersion { get; set; }
    }
}
