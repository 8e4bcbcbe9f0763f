/*
 * Exposes GDSCache's latest structured and cryptic responses through IGDSExceptions; each call
 * returns the shared cached object, created empty if none was stored.
 */
using Pelvirio.ApplicationFramework.GDS.Galileo.Resources;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Models.GDS;

namespace Pelvirio.ApplicationFramework.GDS.Galileo {
    public class GDSExceptions : IGDSExceptions {
        public StructuredResponse GetStructuredResponse() {
            return GDSCache.LastStructuredResponse;
        }

        public CrypticResponse GetCrypticResponse() {
            return GDSCache.LastCrypticResponse;
        }
    }
}
