/*
 * Plain record of one numbered fare rule, with its title and text.
 */
namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares
{
    public class FareRule : BaseModel
    {
        public int Number { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
    }
}
