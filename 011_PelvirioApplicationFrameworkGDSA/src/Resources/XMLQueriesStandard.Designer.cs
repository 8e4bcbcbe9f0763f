namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class XMLQueriesStandard {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal XMLQueriesStandard() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Resources.XMLQueriesStandard", typeof(XMLQueriesStandard).Assembly);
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
        
        internal static string AddRMRemark {
            get {
                return ResourceManager.GetString("AddRMRemark", resourceCulture);
            }
        }
        
        internal static string CarLocation {
            get {
                return ResourceManager.GetString("CarLocation", resourceCulture);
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
        
        internal static string FlightInformation {
            get {
                return ResourceManager.GetString("FlightInformation", resourceCulture);
            }
        }
        
        internal static string FlightInformationMultiStop {
            get {
                return ResourceManager.GetString("FlightInformationMultiStop", resourceCulture);
            }
        }
        
        internal static string HotelCompleteReservationDetails {
            get {
                return ResourceManager.GetString("HotelCompleteReservationDetails", resourceCulture);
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
        
        internal static string QueueBounceFromQueue {
            get {
                return ResourceManager.GetString("QueueBounceFromQueue", resourceCulture);
            }
        }
        
        internal static string QueueBounceQueueGroup {
            get {
                return ResourceManager.GetString("QueueBounceQueueGroup", resourceCulture);
            }
        }
        
        internal static string QueueCountTotal {
            get {
                return ResourceManager.GetString("QueueCountTotal", resourceCulture);
            }
        }
        
        internal static string QueueIgnoreOrRemove {
            get {
                return ResourceManager.GetString("QueueIgnoreOrRemove", resourceCulture);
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
        
        internal static string QueuePlace {
            get {
                return ResourceManager.GetString("QueuePlace", resourceCulture);
            }
        }
        
        internal static string QueuePlaceTargetDetails {
            get {
                return ResourceManager.GetString("QueuePlaceTargetDetails", resourceCulture);
            }
        }
        
        internal static string QueueSignIn {
            get {
                return ResourceManager.GetString("QueueSignIn", resourceCulture);
            }
        }
        
        internal static string RetrieveCurrentPNR {
            get {
                return ResourceManager.GetString("RetrieveCurrentPNR", resourceCulture);
            }
        }
        
        internal static string RetrieveEDoc {
            get {
                return ResourceManager.GetString("RetrieveEDoc", resourceCulture);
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
