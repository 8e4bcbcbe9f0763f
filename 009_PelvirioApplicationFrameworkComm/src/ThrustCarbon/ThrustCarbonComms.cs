/*
 * Posts a JSON request string to one Thrust Carbon endpoint and returns the raw reply body as a
 * string. The endpoint enum value picks a relative path from a fixed table, and that path is
 * appended to BaseAddress. The caller's bearer token goes with each request, and any failure, from
 * a bad status code to a timeout, comes back as one wrapped exception.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using static Pelvirio.ApplicationFramework.Common.ThrustCarbon.ThrustCarbonEndpointEnums;

namespace Pelvirio.ApplicationFramework.Common.ThrustCarbon
{

    public class ThrustCarbonComms
    {
        public const string BaseAddressSetting = "ThrustCarbonBaseAddress";

        /// <summary>
        /// Base address of the Thrust Carbon API, to which the endpoint paths are appended: the
        /// program's appSettings key "ThrustCarbonBaseAddress", else the service's own address.
        /// </summary>
        public static string BaseAddress { get; set; } = ConfigurationManager.AppSettings[BaseAddressSetting] ?? "https://app.thrustcarbon.com/api/2/";

        /// <summary>
        /// These paths are appended to BaseAddress by plain string concatenation, so BaseAddress
        /// must end with a slash; every enum value has an entry, so the lookup cannot miss.
        /// </summary>
        static readonly Dictionary<EndpointEnum, string> EndpointURIs = new Dictionary<EndpointEnum, string>{
            {EndpointEnum.CalculateSegmentEmission, "emission"},
            {EndpointEnum.CalculateBatchSegmentEmission, "emission/batch"},
            {EndpointEnum.CalculateSuggestion, "engage/suggestions/journey"}
        };

        internal static async Task<string> SendToThrustCarbon(string RequestToSend, EndpointEnum Endpoint, string bearerToken)
        {
            try
            {
                HttpClient client = new HttpClient();
                // A reply slower than ten seconds cancels the request, and that exception is
                // wrapped below like any other.
                client.Timeout = TimeSpan.FromSeconds(10);
                // This sets the protocol for the whole process, not only for this client.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                var req = new HttpRequestMessage
                {
                    Method = HttpMethod.Post,
                    RequestUri = new Uri(BaseAddress + EndpointURIs[Endpoint]),
                    Headers = {
                        { System.Net.HttpRequestHeader.Authorization.ToString(), $"Bearer {bearerToken}" },
                        { System.Net.HttpRequestHeader.ContentType.ToString(), "application/json" },
                    },
                    Content = new StringContent(RequestToSend, Encoding.UTF8, "application/json")
                };

                using (var response = await client.SendAsync(req))
                {
                    // Non-success status codes throw here, so a body is returned only from a
                    // successful reply.
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception Ex)
            {
                // The new message prefixes the original message, and the original exception is
                // kept as InnerException.
                throw new Exception($"Error Communicating with Thrust Carbon {Environment.NewLine}{Environment.NewLine}{Ex.Message}", Ex);
            }
        }
    }
}
