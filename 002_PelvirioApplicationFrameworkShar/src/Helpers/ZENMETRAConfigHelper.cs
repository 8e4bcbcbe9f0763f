using System.Collections.Concurrent;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;

namespace Pelvirio.ApplicationFramework.Shared.Helpers
{
    /// <summary>
    /// Named settings held by the company web API ("SOA").
    /// </summary>
    public static class ZENMETRAConfigHelper
    {
        private static readonly ConcurrentDictionary<string, string> RegExCache = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// The regular expression stored under key (e.g. "Sabre_AreaInfo"), fetched once per process.
        /// </summary>
        public static string RegExFromSOA(string key)
        {
            return RegExCache.GetOrAdd(key, k => WebApiComms.WebAPI_Get<string>("v1/Configuration/GetRegularExpression", new { key = k }));
        }
    }
}
