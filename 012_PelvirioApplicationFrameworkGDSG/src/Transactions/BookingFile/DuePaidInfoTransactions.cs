namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile
{
    /// <summary>
    /// All DuePaidInfo methods from the GDSConnector that are relevant to Galileo.<para/>
    /// See: Interfaces.ITransactions.IDuePaidInfo;
    /// </summary>
    public class DuePaidInfoTransactions : GDS.Transactions.BookingFile.IDuePaidInfoTransactions
    {
    }
}
