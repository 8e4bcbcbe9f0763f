/*
 * Decoded chain record with the same shape as the car vendor record: a code plus long and short
 * names.
 */
namespace DalmeVia.EncodeDecode
{
    public class HotelChainInfoRespDto
    {
        public string Code { get; set; }
        public string LongName { get; set; }
        public string ShortName { get; set; }
    }
}
