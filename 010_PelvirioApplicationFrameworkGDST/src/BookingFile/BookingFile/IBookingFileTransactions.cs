namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.BookingFile
{
    /// <summary>
    /// Lifecycle of the booking file being worked on: retrieving, ending, ignoring and checking it
    /// exists.
    /// </summary>
    public interface IBookingFileTransactions
    {
        void InitialiseGDSPNR();
        bool RetrieveCurrentBookingFile();
        /// <summary>
        /// branchRetrieve together with branchPCC fetches the booking from another branch's office.
        /// </summary>
        bool RetrieveSpecificBookingFile(string recLoc, bool ignoreFirst, bool branchRetrieve, string branchPCC);
        /// <summary>
        /// With retrieve true, the booking is opened again after it is ended.
        /// </summary>
        bool EndCurrentBookingFile(bool retrieve, string receivedFromName, bool sendEmail);
        /// <summary>
        /// Ignores the current booking file.
        /// Note that we use the retrieve boolean and reclocForRetrieveOnGalileo, as Amadeus ignores and retrieves in separate transactions, but Galileo does it in one. 
        /// So to facilitate that requirement in the interfaces, it made sense to define it like this.
        /// </summary>
        /// <param name="retrieve"></param>
        /// <param name="reclocForRetrieveOnGalileo"></param>
        /// <returns></returns>
        bool IgnoreBookingFile(bool retrieve, string reclocForRetrieveOnGalileo);
        /// <summary>
        /// Tells whether there is a current booking file to work on.
        /// </summary>
        bool DoesBookingFileExist();
        void ClearAAA();
    }
}
