/*
 * Decoded status with a long, short and common name plus the code group it belongs to.
 */
namespace DalmeVia.EncodeDecode
{
    public class StatusInfoRespDto
    {
        public string LongName { get; set; }
        public string CodeGroup { get; set; }
        public string ShortName { get; set; }
        public string CommonName { get; set; }
    }
}
