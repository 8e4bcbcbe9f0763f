/*
 * Plain data holders for the outcome of a processing run: a time window, counts, and a list of
 * MissingTicketDetails records, each of which holds PaxAndSegNos entries. The constructors create
 * empty lists, so callers can add items straight away without null checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorbeRel.Model
{
	class EmailDataModel
	{
        /// <summary>
        /// This list is static, so every instance shares it. It stays null until something assigns
        /// it; the main view model resets it to an empty list when it is constructed.
        /// </summary>
        public static List<string> ErrorsReported { get; set; }
        public bool IssuesFound
        {
            get
            {
                // This is worked out on every read, so it follows Issues even after items are
                // added. It is independent of NumWithIssues, which nothing here keeps in step.
                return Issues.Any();
            }
        }
        public DateTime StartDt { get; set; }
        public DateTime EndDt { get; set; }
        public int NumProcessed { get; set; }
        public int NumWithIssues { get; set; }
        public List<MissingTicketDetails> Issues { get; set; }
        public EmailDataModel()
        {
            Issues = new List<MissingTicketDetails>();
        }

    }

    class MissingTicketDetails
    {
        public string BranchCode { get; set; }
        public string Recloc { get; set; }
        public string CreatingAgent { get; set; }
        public List<PaxAndSegNos> PassengerSegmentList { get; set; }

        public MissingTicketDetails()
        {
            PassengerSegmentList = new List<PaxAndSegNos>();
        }
    }

	class PaxAndSegNos
	{
        public string PaxNo { get; set; }
        public string CommaAirSegsList { get; set; }
		public PaxAndSegNos()
		{
		}
	}
}
