/*
 * Wraps calls to the company web API: each method passes an endpoint path and a parameter object
 * to WebApiComms.WebAPI_Get and returns its JSON answer read into a response type. Any failure,
 * including a non-success status, is thrown by WebApiComms to the caller.
 */
using DalmeVia.Authorisation;

namespace Pelvirio.ApplicationFramework.Shared.WebApiServices
{
    /// <summary>
    /// The licence check and account look-up of the company web API, keyed by product code, GDS office
    /// id (PCC/SOA id) and host GDS.
    /// </summary>
    public static class ProductAuthorisation
    {
        public static AuthorisationRespDto IsPCCAuthorisedWithDetails(string productCode, string gdsId, string hostGDS)
        {
            return WebApiComms.WebAPI_Get<AuthorisationRespDto>("v1/Authorisation/IsPCCAuthorisedWithDetails", Request(productCode, gdsId, hostGDS));
        }

        public static AuthorisationForRENNETIARespDto IsPCCAuthorisedForVisaEase(string productCode, string gdsId, string hostGDS)
        {
            return WebApiComms.WebAPI_Get<AuthorisationForRENNETIARespDto>("v1/Authorisation/IsPCCAuthorisedForVisaEase", Request(productCode, gdsId, hostGDS));
        }

        public static AccountInfoRespDto GetAccountInfo(string pcc, string hostGDS)
        {
            // The anonymous object's property names become the query keys, so the PCC is sent as
            // GDSID.
            return WebApiComms.WebAPI_Get<AccountInfoRespDto>("v1/Authorisation/GetAccountInfo", new { GDSID = pcc, HostGDS = hostGDS });
        }

        private static AuthorisationReqDto Request(string productCode, string gdsId, string hostGDS)
        {
            // These properties become the query string, so a null argument is left out of the
            // query rather than sent empty.
            return new AuthorisationReqDto { ProductCode = productCode, GDSID = gdsId, HostGDS = hostGDS };
        }
    }
}
