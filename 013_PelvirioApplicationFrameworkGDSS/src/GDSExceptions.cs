using Pelvirio.ApplicationFramework.Models.GDS;

namespace Pelvirio.ApplicationFramework.GDS.Sabre
{
    // @Interaction GDSExceptions
    // @Description Gives access to the last GDS responses
    public class GDSExceptions : IGDSExceptions
    {
        // @Method GetStructuredResponse
        // @Description Returns the last structured response
        public StructuredResponse GetStructuredResponse()
        {
            // Returns the shared cached response, which is never null, and not a copy. It reflects
            // whichever request ran most recently in the process.
            return GDSCache.LastStructuredResponse;
        }

        // @Method GetCrypticResponse
        // @Description Returns the last cryptic response
        public CrypticResponse GetCrypticResponse()
        {
            return GDSCache.LastCrypticResponse;
        }
    }
}
