/*
 * Decoded code record with a description, a type value and its display name.
 */
using System;

namespace DalmeVia.EncodeDecode
{
    public class OTAInfoRespDto
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public string TypeName { get; set; }
    }
}
