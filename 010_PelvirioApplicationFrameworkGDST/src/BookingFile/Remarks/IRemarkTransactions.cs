using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Remarks
{
    /// <summary>
    /// Reads and adds remarks of several kinds: general, invoice, itinerary, vendor and accounting.
    /// </summary>
    public interface IRemarkTransactions
    {
        List<GeneralRmk> GetGeneralRemarks();
        /// <summary>
        /// The two qualifiers sort the remark before its text.
        /// </summary>
        bool SendGeneralRemark(string firstQualifer, string secondQualifier, string text);

        List<InvoiceRmk> GetInvoiceRemarks();
        bool SendInvoiceRemarkFreeText(string text);

        List<ItineraryRmk> GetItineraryRemarks();
        /// <summary>
        /// Itinerary remarks come in all, unassociated, associated, and tied to one segment.
        /// </summary>
        List<ItineraryRmk> GetItineraryRemarksUnassociated();
        List<ItineraryRmk> GetItineraryRemarksAssociated();
        List<ItineraryRmk> GetItineraryRemarksAssociatedWith(Segment segment);
        /// <summary>
        /// AmadeusEntryOverride is the remark entry Amadeus uses ("RIR" by default, e.g. "RII"); other
        /// systems ignore it.
        /// </summary>
        bool SendItineraryRemark(string text, string AmadeusEntryOverride = "RIR");
        /// <summary>
        /// segNum is the segment number, passed as text, that the remark is tied to.
        /// </summary>
        bool SendAssociatedItineraryRemark(string segNum, string text, string AmadeusEntryOverride = "RIR");

        List<VendorRmk> GetVendorRemarks(); // This is ALL vendor remarks, both associated and unassociated

        List<AccountingRmk> GetAccountingRemarks();
    }
}
