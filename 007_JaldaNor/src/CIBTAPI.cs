/*
 * Sends a visa-check GET request to the RENNETIA service and turns the HTTP reply into a Main
 * object. GetVisaCheck builds the query path. SendToCIBTAPI joins that path to BaseURL, adds the
 * key header, runs the request through RestSharp and logs the URL and status. GetVisaCheck then
 * picks a Result from the status code and deserializes the body into Root or an error list, using
 * shared settings that skip JSON nulls. Any exception is logged and an otherwise empty Main comes
 * back.
 */
using Newtonsoft.Json;
using static JaldaNor.RENNETIAVisaRS;
using RestSharp;
using Serilog;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;

namespace JaldaNor
{
    public class CIBTAPI
    {
        private static readonly ILogger _log = Pelvirio.ApplicationFramework.Shared.Helpers.SerilogHelper.ZENMETRALogger.ForContext<CIBTAPI>();
        public const string BaseURLSetting = "RENNETIABaseURL";

        /// <summary>
        /// Base address of the RENNETIA API, to which the visa-check path is appended: the program's
        /// appSettings key "RENNETIABaseURL", else the service's own address.
        /// </summary>
        public static string BaseURL { get; set; } = ConfigurationManager.AppSettings[BaseURLSetting] ?? "https://api.rennetia.com/api/v1/";

        private static JsonSerializerSettings _rennetiaJsonSettings;
        /// <summary>
        /// Built on first read and reused on later reads. With NullValueHandling.Ignore, a JSON
        /// null leaves the property at its default, so a null maxStayLimit stays 0.
        /// </summary>
        private static JsonSerializerSettings RENNETIAJsonSettngs
        {
            get
            {
                if (_rennetiaJsonSettings == null)
                {
                    _rennetiaJsonSettings = new JsonSerializerSettings()
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    };
                }
                return _rennetiaJsonSettings;
            }
        }

        private static IRestResponse SendToCIBTAPI(string endPointAndQuery)
        {
            // No separator is added or removed, so the slashes at the end of BaseURL and the start
            // of the path are kept as they are.
            string url = BaseURL + endPointAndQuery;

            _log.Information("RENNETIA API Req: URI {RENNETIAUrl}", url);

            // A new client is made for each call from the full URL, so the request itself adds no
            // resource path.
            var client = new RestClient(url);
            var request = new RestRequest(Method.GET);
            request.AddHeader("X-Api-Key", "<RENNETIA_API_KEY>");
            IRestResponse response = client.Execute(request);
            // Only the response status is written to the log.
            _log.Information("RENNETIA API Resp: Status {RENNETIAStatus}", response.StatusCode);

            return response;

        }

        /// <summary>
        /// The arguments go into the query string exactly as passed. A 200 reply gives "SUCCESS"
        /// with Root filled, a 400 gives "ERROR" with the error list parsed from the body, and any
        /// other status gives "NOTFOUND" with one generic entry.
        /// </summary>
        public static Main GetVisaCheck(string destination, string nationality, string purpose, string residency, string acctCode, string localCode)
        {
            _log.Information("Performing Visa Check");

            Main mainResp = new Main();
            try
            {
                var restResp = SendToCIBTAPI($"/visacheck?destination={destination}&nationality={nationality}&purpose={purpose}&residency={residency}&accountcode={acctCode}&localcode={localCode}");
                // Set before the status check, so the raw body is kept even when a later
                // deserialize throws.
                mainResp.FullJsonResponse = restResp.Content;
                if (restResp.StatusCode == HttpStatusCode.OK)
                {
                    mainResp.Result = "SUCCESS";
                    mainResp.Root = JsonConvert.DeserializeObject<Root>(restResp.Content, RENNETIAJsonSettngs);
                }
                else if (restResp.StatusCode == HttpStatusCode.BadRequest)
                {
                    mainResp.Result = "ERROR";
                    mainResp.RENNETIAErrors = JsonConvert.DeserializeObject<List<RENNETIAErrors>>(restResp.Content, RENNETIAJsonSettngs);
                }
                else
                {
                    // Statuses such as 401 or 500 also end here and are labelled NOTFOUND.
                    mainResp.Result = "NOTFOUND";
                    mainResp.RENNETIAErrors = new List<RENNETIAErrors>()
                    {
                        new RENNETIAErrors()
                        {
                            name = "General Error",
                            reason = "Error Occured, Check Log"
                        }
                    };
                }
            }
            catch (Exception ex)
            {
                // Swallowed: Result and RENNETIAErrors stay null, so callers must not assume either is
                // set.
                _log.Error(ex, "Exception performing Visa Check");
            }
            return mainResp;
        }
    }
}
