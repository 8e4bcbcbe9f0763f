using Pelvirio.ApplicationFramework.Models.GDS;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions
{
    /// <summary>
    /// Low-level access to the reservation host: raw terminal entries, structured requests and
    /// screen captures.
    /// </summary>
    public interface IHostTransactions
    {
        string RetrieveLastScreenResponse();
        string RetrieveLastCommand();

        StructuredResponse SendStructuredEntry(string query);
        StructuredResponse LastStructuredResponse { get; } // For Galileo, the same as SendStructuredEntry (natural OUTPUT) and LastScreenResponse (screen text), Amadeus, either.

        /// <summary>
        /// With transmit false, the entry is only written to the screen and not sent.
        /// </summary>
        void SendCrypticEntryToScreen(string cryptic, bool transmit);
        CrypticResponse SendCrypticEntry(string cryptic, bool transmit, bool autoMoveDown);
        /// <summary>
        /// Each entry gets its own response, in the same order as the input.
        /// </summary>
        List<CrypticResponse> SendCrypticEntries(List<string> entries);
        CrypticResponse LastCrypticResponse { get; }
        /// <summary>
        /// Collects every page of the last response, one string per line or page.
        /// </summary>
        List<string> CaptureScreenResponseFull();
        string CaptureScreenResponseFullAmadeusWebSDK(string command, string lastPageIndicator, bool sendAsHidden, string nextPageIndicator, string scrollingCommand);
        string RequestAmadeusJALRATOService(string requestName, string args);

        // These are used by me specifically to store their info between transactions (cache, modified fares and then stored fares)
        object ExternalCacheData { get; set; }
        /// <summary>
        /// Holds state between transactions, not data from the host; it persists only as long as
        /// this object does.
        /// </summary>
        object ExternalFareData { get; set; }
        /// <summary>
        /// Write-only; nothing can read it back through this interface.
        /// </summary>
        object ExternalETicketData { set; }

        // All GDS' have an '&' as there reply marker (e.g. 'GA'). We include what is right after that, if anything, e.g. for Amadeus that is a '+'
        string GDSAndCharacter { get; }
        /// <summary>
        /// The furthest ahead, in days, that this system accepts a booking.
        /// </summary>
        int GDSMaxNumberDaysAdvanceBooking { get; }
    }
}
