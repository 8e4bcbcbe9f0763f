/*
 * Declares access to a structured response and a cryptic response, returned as separate objects.
 */
using Pelvirio.ApplicationFramework.Models.GDS;

namespace Pelvirio.ApplicationFramework.GDS
{
    public interface IGDSExceptions
    {
        StructuredResponse GetStructuredResponse();
        CrypticResponse GetCrypticResponse();
    }
}
