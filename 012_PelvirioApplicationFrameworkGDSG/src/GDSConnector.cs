using Viewpoint;

using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;

using Pelvirio.ApplicationFramework.Shared.Helpers;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Models.GDS;
using Pelvirio.ApplicationFramework.GDS.Galileo.Comms;

namespace Pelvirio.ApplicationFramework.GDS.Galileo {
    /// <summary>
    /// Handles sending commands to the Galileo Desktop SDK
    /// Must call 'New' before sending any commands - also remember to call dispose.
    /// </summary>
    class GDSConnector : IDisposable {
        /// <summary>
        /// All state here is static, so every GDSConnector instance and every caller in the process
        /// share one mode and one connection name.
        /// </summary>
        private static Boolean _webServicesModeOn = false;
        /// <summary>
        /// Null means not worked out yet; the UseLatestDFL getter fills it from a file check on
        /// first read.
        /// </summary>
        private static Boolean? _useLatestDFL = null;

        public void New() {
            this.New(String.Empty);
        }

        /// <summary>
        /// The name goes into a static, so it replaces the name for every caller, not just for this
        /// instance.
        /// </summary>
        public void New(String ConnectionName) {
            Comms.ConnectionName.GDSConnectionName = ConnectionName;
        }

        public static Boolean WebServicesModeOn {
            get { return _webServicesModeOn; }
            set {
                _webServicesModeOn = value;

                // Turning the mode off clears the cached DFL choice, so the next read of
                // UseLatestDFL checks the installed file again.
                if (value) {
                    // web services mode always uses the latest dfl
                    UseLatestDFL = value;
                } else {
                    UseLatestDFL = null;
                }
            }
        }
        public static Boolean TransactionLoggingOn { get; set; }

        public static Boolean? UseLatestDFL {
            get {
                // While web services mode is on this returns true, whatever value was stored.
                if (WebServicesModeOn) {
                    return true;
                }

                // The file check runs once and is then cached. This getter never returns null, so
                // callers can read Value directly.
                if (!_useLatestDFL.HasValue) {
                    _useLatestDFL = File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"Galileo International Shared\UtaDAA\DFL\PNRBFManagement_49.dfl"));
                }

                return _useLatestDFL;
            }
            set {
                _useLatestDFL = value;
            }
        }

        /// <summary>
        /// False when the booking has no AreaInfoResp; otherwise only the first one is compared
        /// with "1V". Reading GDSPNR may send a retrieve to the host if nothing is cached yet.
        /// </summary>
        public static Boolean CurrentHostIsApollo {
            get {
                // this doesn't include the current host so don't have to log in and log out to figure out the host
                return GDSCache.GDSPNR.Descendants("SessionInfo").Descendants("AreaInfoResp").Any() && GDSCache.GDSPNR.Descendants("SessionInfo").Descendants("AreaInfoResp").First().Element("Sys").Value == "1V";
            }
        }


        /// <summary>
        /// Determines if Smartpoint is running.  This will also work in terminal services.
        /// </summary>
        /// <returns>Boolean true if Smartpoint is running</returns>
        public static Boolean IsSmartpointRunning() {
            // Find all smartpoint processes no matter what user is running them - usually there is only one as Smartpoint is a single user app
            // This is important b/c in a terminal networking environment another user may have smartpoint up, so we need to make sure that this
            // user has it up.  No point in looking for user if there is only one process.
            // Looked up by name: reading the name of a process from the whole list throws when that
            // process exits meanwhile.
            IEnumerable<Process> smartpointProcesses = Process.GetProcessesByName("travelport.smartpoint").Concat(Process.GetProcessesByName("travelport.smartpoint.app"));

            if (!smartpointProcesses.Any()) {
                return false;
            }

            // If there is only one, and not a terminal server, they are the same
            string sessionname = Environment.GetEnvironmentVariable("SessionName");

            // A missing SessionName variable does not equal "console", so that case falls through
            // to the owner check, as does more than one process.
            if (smartpointProcesses.Count() == 1 && String.Equals(sessionname, "console", StringComparison.OrdinalIgnoreCase)) {
                return true;
            }

            // This code take the processes, finds the owners of them and then finds current user's.  I had issue trying to convert this to LINQ
            return ProcessHelper.GetProcessesForOwner(smartpointProcesses, Environment.UserName).Any();
        }

        /// <summary>
        /// Sends a structured entry to GDS via the API. Both GDS must be logged in.
        /// </summary>
        /// <param name="query">The XML entry to be sent to the API</param>
        public static void SendStructuredEntry(String query) {
            // The mode is read on every call, so switching it takes effect from the next command.
            if (WebServicesModeOn) {
                WebServicesAPI.SendStructuredEntry(query);
            } else {
                DesktopAPI.SendStructuredEntry(query);
            }
        }

        /// <summary>
        /// Sends a cryptic command to the current Galileo screen to be displayed there. Both GDS must be logged in.
        /// </summary>
        /// <param name="cryptic">The string representation of the cryptic command</param>
        /// <param name="transmit">Determines whether the command is transmitted for processing on the GDS</param>
        public static void SendCrypticEntryToScreen(String cryptic, Boolean transmit) {
            if (WebServicesModeOn) {
                // The web services path has no screen to move down, so this always passes false
                // for autoMoveDown.
                WebServicesAPI.SendCrypticEntry(cryptic, transmit, false);
            } else {
                DesktopAPI.SendCrypticEntryToScreen(cryptic, transmit);
            }
        }

        /// <summary>
        /// Sends a cryptic command to the GDS SDK. Both GDS must be logged in.
        /// </summary>
        /// <param name="cryptic">The string representation of the cryptic command</param>
        /// <param name="transmit">Determines whether the command is transmitted for processing on the GDS</param>
        /// <param name="autoMoveDown">Determines the next sent command will moved down the Galileo screen</param>
        public static void SendCrypticEntry(String cryptic, Boolean transmit, Boolean autoMoveDown = false) {
            if (WebServicesModeOn) {
                WebServicesAPI.SendCrypticEntry(cryptic, transmit, autoMoveDown);
            } else {
                DesktopAPI.SendCrypticEntry(cryptic, transmit, autoMoveDown);
            }
        }

        /// <summary>
        /// Sends a list of cryptic commands to the GDS SDK. Both GDS must be logged in.
        /// </summary>
        /// <param name="entries">The list of cryptic commands as strings</param>
        /// <returns>List of the responses as a CrypticResponses objects</returns>
        public static List<CrypticResponse> SendCrypticEntries(List<String> entries) {
            if (WebServicesModeOn) {
                return WebServicesAPI.SendCrypticEntries(entries);
            } else {
                return DesktopAPI.SendCrypticEntries(entries);
            }
        }

        public static void ResetGDSKeyboard() {
            // Web services mode has no keyboard to reset, so this is a no-op there.
            if (WebServicesModeOn) {
                return;
            }

            ((IPartitionManager)DesktopAPI.GDSSession).visiblePartition.screenBuffer.ResetKeyboard();
        }

        /// <summary>
        /// Cleans up whichever side the current mode points to. If the mode was switched after
        /// commands were sent, the side that sent them is not cleaned up here.
        /// </summary>
        public static void CleanUp() {
            if (WebServicesModeOn) {
                WebServicesAPI.CleanUp();
            } else {
                DesktopAPI.CleanUp();
            }
        }

        // the using syntax calls dispose at the exit of the clause
        public void Dispose() {
            // CleanUp acts on static state, so disposing any one instance ends the shared
            // connection for all callers.
            CleanUp();
        }
    }
}
