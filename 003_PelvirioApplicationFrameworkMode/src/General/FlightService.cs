/*
 * Decodes a flight service code into a name through Decoders on first read.
 */
using Pelvirio.ApplicationFramework.Shared.WebApiServices;

namespace Pelvirio.ApplicationFramework.Models.General
{
    public class FlightService
    {
        private string _name = string.Empty;

        public string Code { get; set; }

        public string Name
        {
            get
            {
                // A name set by the caller is kept. An empty decode result is not cached, so each
                // read tries the lookup again.
                if (!string.IsNullOrEmpty(this.Code) && string.IsNullOrEmpty(this._name))
                    this._name = Decoders.GetFlightServiceDecode(this.Code);
                return this._name;
            }
            set => this._name = value;
        }
    }
}
