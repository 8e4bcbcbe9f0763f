/*
 * Decoded vendor record with a code and long and short display names, all unvalidated strings.
 */
namespace DalmeVia.EncodeDecode
{
    public class CarVendorInfoRespDto
    {
        public string Code { get; set; }
        public string LongName { get; set; }
        public string ShortName { get; set; }
    }
}
