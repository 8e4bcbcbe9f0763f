namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile
{
    /// <summary>
    /// Due and paid amounts of the booking; no transaction is defined yet.
    /// </summary>
    public interface IDuePaidInfoTransactions
    {
    }
}
