// Stand-in for the desktop hub's SignalR methods (not the real hub): each call is handed to HostState.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.SignalR;

namespace AmadeusHub
{
    public class NafHub : Hub
    {
        private readonly HostState _host;

        public NafHub(HostState host)
        {
            _host = host;
        }

        public string GetAllHubConnections()
        {
            lock (_host)
                return new JsonArray(new JsonObject { ["AmadeusUserAlias"] = _host.User["USER_ALIAS"]?.ToString() ?? "" }).ToJsonString();
        }

        public string SwitchOfficeUsingHub(string userAlias, string oid, string subType, string contentName, bool launchScript, bool passRecloc)
        {
            lock (_host) return _host.SwitchOffice(oid) ? "Success" : "Fail";
        }

        public string RequestServiceUsingHub(string userAlias, string oid, string requestName, string args)
        {
            lock (_host) return _host.RequestService(requestName);
        }

        public string SendStructuredEntryUsingHub(string userAlias, string oid, string query)
        {
            lock (_host) return _host.Structured(JsonNode.Parse(query).AsObject()).ToJsonString();
        }

        public string SendCrypticEntryToScreenUsingHub(string userAlias, string oid, string cryptic, bool transmit)
        {
            lock (_host)
            {
                if (transmit) _host.Cryptic(cryptic);
                return "OK";
            }
        }

        public string SendCrypticEntryUsingHub(string userAlias, string oid, string entry)
        {
            lock (_host) return _host.Cryptic(entry);
        }

        public string GetFullCrypticCaptureUsingHub(string userAlias, string oid, string command, string lastPageIndicator, bool sendAsHidden, string nextPageIndicator, string scrollingCommand)
        {
            lock (_host) return _host.FullCapture(command, scrollingCommand);
        }
    }
}
