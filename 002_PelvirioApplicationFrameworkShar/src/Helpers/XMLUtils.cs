/*
 * Removes characters that XML 1.0 does not allow from a string, and returns null or empty input
 * unchanged.
 */
using Pelvirio.ApplicationFramework.Shared;

namespace Pelvirio.ApplicationFramework.Shared.Helpers
{
    using System.Text;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    public class XMLUtils
    {
        public static string StripIllegalXMLCharacters(string xmlString)
        {
            if (string.IsNullOrEmpty(xmlString))
                return xmlString;

            //From xml spec valid chars: 
            //#x9 | #xA | #xD | [#x20-#xD7FF] | [#xE000-#xFFFD] | [#x10000-#x10FFFF]     
            //any Unicode character, excluding the surrogate blocks, FFFE, and FFFF.
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < xmlString.Length; i++)
            {
                char c = xmlString[i];
                // A valid high-low surrogate pair is copied whole and the index skips its second
                // half; a lone surrogate fails every range test below and is dropped.
                if (char.IsSurrogatePair(xmlString, i))
                {
                    sb.Append(c).Append(xmlString[i + 1]);
                    i++;
                }
                else if (c == 0x9 || c == 0xA || c == 0xD || (c >= 0x20 && c <= 0xD7FF) || (c >= 0xE000 && c <= 0xFFFD) || (c >= 0x10000 && c <= 0x10FFFF))
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();

        }

    }
}
