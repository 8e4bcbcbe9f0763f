namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile
{
    /// <summary>
    /// Traveller and agency profiles; no transaction is defined yet.
    /// </summary>
    public interface IProfileTransactions
    {
    }
}
