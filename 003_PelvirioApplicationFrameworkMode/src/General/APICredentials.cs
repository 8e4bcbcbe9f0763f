/*
 * Holds the login and endpoint settings for external services. Sessioned defaults to true and
 * AmadeusDutyCode to "SU". The constructor creates the trans-vers dictionary, so it starts empty
 * rather than null.
 */
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.General
{
    public class APICredentials
    {
        public string APIMainID { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string WebServicesURLOverride { get; set; }

        public string RestServicesURLOverride { get; set; }

        public string AmadeusWSAP { get; set; }

        public bool Sessioned { get; set; } = true;

        public Dictionary<string, string> AmadeusTransVers { get; set; }

        public string AmadeusDutyCode { get; set; } = "SU";

        public string SabreClientID { get; set; }

        public string SabreClientIDSecret { get; set; }

        private string _gdsPCCOverride = string.Empty;

        public string GDSPCCOverride
        {
            // An empty or null override falls back to APIMainID, so assigning either value brings
            // back the fallback instead of storing a blank code.
            get => !string.IsNullOrEmpty(this._gdsPCCOverride) ? this._gdsPCCOverride : this.APIMainID;
            set => this._gdsPCCOverride = value;
        }

        public APICredentials() => this.AmadeusTransVers = new Dictionary<string, string>();
    }
}
