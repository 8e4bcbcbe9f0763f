namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile
{
    /// <summary>
    /// All OptionQueue methods from the GDSConnector that are relevant to Galileo.<para/>
    /// See: Interfaces.ITransactions.IOptionQueue;
    /// </summary>
    public class OptionQueueTransactions : GDS.Transactions.BookingFile.IOptionQueueTransactions
    {
    }
}
