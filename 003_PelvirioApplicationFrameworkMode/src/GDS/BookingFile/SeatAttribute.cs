namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile
{
    /// <summary>
    /// A seat characteristic code as the GDS gives it (window, aisle, smoking, ...).
    /// </summary>
    public class SeatAttribute : BaseModel
    {
        public string Code { get; set; }
    }
}
