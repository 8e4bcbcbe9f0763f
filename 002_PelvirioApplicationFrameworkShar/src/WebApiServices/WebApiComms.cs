using System;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace Pelvirio.ApplicationFramework.Shared.WebApiServices
{
    /// <summary>
    /// The client of the company REST web API: a GET of {BaseAddress}/{path}?{query}, whose JSON answer
    /// is read into T. The address comes from the program's config (appSettings key
    /// "PelvirioWebApiBaseAddress"); any failure, including a non-success status, is thrown to the caller.
    /// </summary>
    public static class WebApiComms
    {
        public const string BaseAddressSetting = "PelvirioWebApiBaseAddress";

        public static string BaseAddress { get; set; } = ConfigurationManager.AppSettings[BaseAddressSetting];

        /// <summary>
        /// The public properties of queryParams become the query string; null values are left out and
        /// dates are sent as yyyy-MM-ddTHH:mm:ss.
        /// </summary>
        public static T WebAPI_Get<T>(string path, object queryParams)
        {
            if (queryParams == null) return WebAPI_Get<T>(path);

            var query = queryParams.GetType().GetProperties()
                .Select(p => new { p.Name, Value = p.GetValue(queryParams) })
                .Where(p => p.Value != null)
                .Select(p => p.Name + "=" + Uri.EscapeDataString(p.Value is DateTime date
                    ? date.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)
                    : Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
            return WebAPI_Get<T>(path + "?" + string.Join("&", query));
        }

        public static T WebAPI_Get<T>(string pathWithQuery)
        {
            if (string.IsNullOrEmpty(BaseAddress))
                throw new ConfigurationErrorsException("The company web API address is not set (appSettings key " + BaseAddressSetting + ").");

            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.Accept] = "application/json";
                string json = client.DownloadString(new Uri(new Uri(BaseAddress.TrimEnd('/') + "/"), pathWithQuery));
                return JsonConvert.DeserializeObject<T>(json);
            }
        }
    }
}
