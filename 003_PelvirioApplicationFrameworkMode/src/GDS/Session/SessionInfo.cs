using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;

namespace Pelvirio.ApplicationFramework.Models.GDS.Session
{
    /// <summary>
    /// The signed-on agent and office, with the general details of the booking in work.
    /// </summary>
    public class SessionInfo : BaseModel
    {
        /// <summary>
        /// The agency office that Galileo reports while working in a service bureau area.
        /// </summary>
        private const string ServiceBureauPCC = "QSB";

        #region Properties

        public GeneralInfo GenPNRInfo { get; set; }
        public string HostGDS { get; set; }
        public string AgencyPCC { get; set; }
        public string EmulatePCC { get; set; }
        public string UserID { get; set; }
        public string UserAlias { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public string TerminalID { get; set; }
        public bool CurrentlyOnQueue { get; set; }
        public bool IsGlobalRetrievedBooking { get; set; }
        public bool SessionError { get; set; }
        public string SessionErrorDetails { get; set; }

        /// <summary>
        /// The office being worked in: the emulated office when there is one, else the agency's.
        /// </summary>
        public string CurrentPCC => !string.IsNullOrEmpty(EmulatePCC) ? EmulatePCC : AgencyPCC;

        public bool IsServiceBureau => AgencyPCC == ServiceBureauPCC;

        /// <summary>
        /// The office id the company web API knows the agency by (licence and customisation key):
        /// the office being worked in.
        /// </summary>
        public string PelvirioSOAID => CurrentPCC;

        #endregion
    }
}
