namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class JSONQueriesStandard {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal JSONQueriesStandard() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Resources.JSONQueriesStandard", typeof(JSONQueriesStandard).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AirFlightInfo {
            get {
                return ResourceManager.GetString("AirFlightInfo", resourceCulture);
            }
        }
        
        internal static string AirFlightInfoMultiStop {
            get {
                return ResourceManager.GetString("AirFlightInfoMultiStop", resourceCulture);
            }
        }
        
        internal static string CarRateInfoFromSegment {
            get {
                return ResourceManager.GetString("CarRateInfoFromSegment", resourceCulture);
            }
        }
        
        internal static string DisplayTrip {
            get {
                return ResourceManager.GetString("DisplayTrip", resourceCulture);
            }
        }
        
        internal static string EndPNR {
            get {
                return ResourceManager.GetString("EndPNR", resourceCulture);
            }
        }
        
        internal static string EndReceivedField {
            get {
                return ResourceManager.GetString("EndReceivedField", resourceCulture);
            }
        }
        
        internal static string HotelLocation {
            get {
                return ResourceManager.GetString("HotelLocation", resourceCulture);
            }
        }
        
        internal static string IgnorePNR {
            get {
                return ResourceManager.GetString("IgnorePNR", resourceCulture);
            }
        }
        
        internal static string MiniRulesFromPNR {
            get {
                return ResourceManager.GetString("MiniRulesFromPNR", resourceCulture);
            }
        }
        
        internal static string QueueCountTotal {
            get {
                return ResourceManager.GetString("QueueCountTotal", resourceCulture);
            }
        }
        
        internal static string QueueMove {
            get {
                return ResourceManager.GetString("QueueMove", resourceCulture);
            }
        }
        
        internal static string QueueMoveDateRange {
            get {
                return ResourceManager.GetString("QueueMoveDateRange", resourceCulture);
            }
        }
        
        internal static string QueueMoveNumberToMove {
            get {
                return ResourceManager.GetString("QueueMoveNumberToMove", resourceCulture);
            }
        }
        
        internal static string RetrieveBookingFileHistory {
            get {
                return ResourceManager.GetString("RetrieveBookingFileHistory", resourceCulture);
            }
        }
        
        internal static string RetrieveCurrentPNR {
            get {
                return ResourceManager.GetString("RetrieveCurrentPNR", resourceCulture);
            }
        }
        
        internal static string RetrieveETicket {
            get {
                return ResourceManager.GetString("RetrieveETicket", resourceCulture);
            }
        }
        
        internal static string RetrieveETRS {
            get {
                return ResourceManager.GetString("RetrieveETRS", resourceCulture);
            }
        }
        
        internal static string RetrievePNRSecureCC {
            get {
                return ResourceManager.GetString("RetrievePNRSecureCC", resourceCulture);
            }
        }
        
        internal static string RetrieveProfileByRecordLocator {
            get {
                return ResourceManager.GetString("RetrieveProfileByRecordLocator", resourceCulture);
            }
        }
        
        internal static string RetrieveSpecificPNR {
            get {
                return ResourceManager.GetString("RetrieveSpecificPNR", resourceCulture);
            }
        }
        
        internal static string RetrieveTSTs {
            get {
                return ResourceManager.GetString("RetrieveTSTs", resourceCulture);
            }
        }
    }
}
