/*
 * Passes GDSCache's last structured and cryptic responses through IGDSExceptions; neither getter
 * returns null, because GDSCache creates empty ones when needed.
 */
using Pelvirio.ApplicationFramework.Models.GDS;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO
{
    public class GDSExceptions : IGDSExceptions
    {
        public StructuredResponse GetStructuredResponse()
        {
            return GDSCache.LastStructuredResponse;
        }
        public CrypticResponse GetCrypticResponse()
        {
            return GDSCache.LastCrypticResponse;
        }
    }
}
