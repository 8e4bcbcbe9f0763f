/*
 * Decoded equipment record with a full name, short name and short code, all unvalidated strings.
 */
namespace DalmeVia.EncodeDecode
{
    public class EquipmentInfoRespDto
    {
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string ShortCode { get; set; }
    }
}
