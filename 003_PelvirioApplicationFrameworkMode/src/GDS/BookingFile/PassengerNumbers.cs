namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile
{
    /// <summary>
    /// The numbers a GDS gives a passenger: absolute name number, surname group and first name
    /// within the group.
    /// </summary>
    public class PassengerNumbers : BookingFileItem
    {
        public int AbsNameNumber { get; set; }
        public int SurnameGroupNumber { get; set; }
        public int FirstNameNumber { get; set; }
    }
}
