/*
 * Decoded code record that holds only a code, its name and its type, as strings.
 */
using System;

namespace DalmeVia.EncodeDecode
{
    public class SSRInfoRespDto
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
    }
}
