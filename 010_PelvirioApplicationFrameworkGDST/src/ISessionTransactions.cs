using Pelvirio.ApplicationFramework.Models.GDS.Session;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions
{
    /// <summary>
    /// Signing on and off, emulating an office, and reading session and work-area details.
    /// </summary>
    public interface ISessionTransactions
    {
        bool EmulateGDSID(string agentSign, string password, string gdsID, string amadeusSubType);
        bool SignOn(string agentSign, string password);
        /// <summary>
        /// Signs on only when there is no active session, so it is harmless to call repeatedly.
        /// </summary>
        bool SignOnIfRequired(string agentSign, string password);
        bool SignOff();
        bool UseTestSystem { get; set; }
        bool UseGalileoUTADAA { get; set; }
        SessionInfo GetGDSSessionInfo();
        SessionInfo GetGDSSessionInfo(string connectionName);
        /// <summary>
        /// One entry per work area in the session.
        /// </summary>
        List<AreaInfo> GetGDSAreaInfo();

        // Used specifically in Pelvirio WPF, just to display on the toolbar. This will only work after a transaction has been successfully executed.
        string GetPelvirioSOAIDForToolbar();

        /// <summary>
        /// Chooses which named connection later calls use.
        /// </summary>
        void SetConnectionName(string connectionName);


    }
}
