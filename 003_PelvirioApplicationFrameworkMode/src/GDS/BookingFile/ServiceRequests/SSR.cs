/*
 * Holds a special service request whose name and type are looked up from its code through the
 * shared decoder service while no name is set.
 */
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests
{
    public class SSR : ServiceRequest
    {
        #region Properties

        public string Code { get; set; }

        public string Name
        {
            get
            {
                // The lookup runs only when there is a code and no name, and it overwrites Type as
                // a side effect. An empty looked-up name is not kept, so the lookup repeats on
                // later reads.
                if (!string.IsNullOrEmpty(Code) && string.IsNullOrEmpty(_name))
                {
                    var ssrLookup = Decoders.GetSSRName(Code, string.Empty);
                    _name = ssrLookup.Name;
                    Type = ssrLookup.Type;
                }
                return _name;
            }
            set => _name = value;
        }

        public string Type { get; set; }

        public PassengerName PaxName { get; set; }

        public string SabreNameNumber { get; set; }

        public string SabreSSRType { get; set; }

        public string CTCMData { get; set; }

        public string CTCEData { get; set; }

        private string _name = string.Empty;

        #endregion Properties
    }
}
