/*
 * Time zone record with an int ID, a name, and standard and daylight offsets held as decimals, so
 * fractional offsets fit.
 */
namespace DalmeVia.EncodeDecode
{
    public class TimeZoneInfoRespDto
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public decimal UTCOffset { get; set; }
        public decimal UTCDSTOffset { get; set; }
    }
}
