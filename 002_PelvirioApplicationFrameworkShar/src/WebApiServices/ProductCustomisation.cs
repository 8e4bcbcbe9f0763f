/*
 * Fetches a customer's customisation text from the company web API through WebApiComms.WebAPI_Get,
 * which turns a request object's non-null public properties into the query string. Both methods
 * return the deserialized string. A missing base address or a failed request throws to the caller.
 */
using DalmeVia.Customisation;

namespace Pelvirio.ApplicationFramework.Shared.WebApiServices
{
    /// <summary>
    /// A customer's templates and configuration (HTML/TEXT templates, configuration XML) from the
    /// company web API, as text.
    /// </summary>
    public static class ProductCustomisation
    {
        public static string GetCustomisation(string gdsId, string hostGDS, string agentAccountReference, string profileId, string productCode, string customisationType)
        {
            // Any field left null is dropped from the query rather than sent empty.
            var request = new CustomisationReqDto
            {
                GDSID = gdsId,
                HostGDS = hostGDS,
                AgentAccountReference = agentAccountReference,
                ProfileID = profileId,
                ProductCode = productCode,
                CustomisationType = customisationType
            };
            return WebApiComms.WebAPI_Get<string>("v1/Customisation/GetCustomisation", request);
        }

        public static string GetCustomisationSpecificType(string customisationType)
        {
            // The anonymous property's name becomes the query key, so renaming it renames the
            // parameter.
            return WebApiComms.WebAPI_Get<string>("v1/Customisation/GetCustomisationSpecificType", new { customisationType });
        }
    }
}
