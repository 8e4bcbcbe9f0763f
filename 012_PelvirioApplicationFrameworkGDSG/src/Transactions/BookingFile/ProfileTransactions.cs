namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile
{
    using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
    using System.Linq;

    /// <summary>
    /// The deserialise methods from the Gal pnr_retrieve response, related to the profile part of the booking file.
    /// </summary>
    public class ProfileTransactions : IProfileTransactions
    { }
}
