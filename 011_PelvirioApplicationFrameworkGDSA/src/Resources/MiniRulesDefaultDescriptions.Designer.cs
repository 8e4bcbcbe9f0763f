namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class MiniRulesDefaultDescriptions {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MiniRulesDefaultDescriptions() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Resources.MiniRulesDefaultDescriptions", typeof(MiniRulesDefaultDescriptions).Assembly);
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

        internal static string ADA {
            get {
                return ResourceManager.GetString("ADA", resourceCulture);
            }
        }

        internal static string ADR {
            get {
                return ResourceManager.GetString("ADR", resourceCulture);
            }
        }

        internal static string ADV {
            get {
                return ResourceManager.GetString("ADV", resourceCulture);
            }
        }

        internal static string ANA {
            get {
                return ResourceManager.GetString("ANA", resourceCulture);
            }
        }

        internal static string ANR {
            get {
                return ResourceManager.GetString("ANR", resourceCulture);
            }
        }

        internal static string ANV {
            get {
                return ResourceManager.GetString("ANV", resourceCulture);
            }
        }

        internal static string BDA {
            get {
                return ResourceManager.GetString("BDA", resourceCulture);
            }
        }

        internal static string BDV {
            get {
                return ResourceManager.GetString("BDV", resourceCulture);
            }
        }

        internal static string BNA {
            get {
                return ResourceManager.GetString("BNA", resourceCulture);
            }
        }

        internal static string BNR {
            get {
                return ResourceManager.GetString("BNR", resourceCulture);
            }
        }

        internal static string BNV {
            get {
                return ResourceManager.GetString("BNV", resourceCulture);
            }
        }

        internal static string ERD {
            get {
                return ResourceManager.GetString("ERD", resourceCulture);
            }
        }

        internal static string ETD {
            get {
                return ResourceManager.GetString("ETD", resourceCulture);
            }
        }

        internal static string LRD {
            get {
                return ResourceManager.GetString("LRD", resourceCulture);
            }
        }

        internal static string LTD {
            get {
                return ResourceManager.GetString("LTD", resourceCulture);
            }
        }

        internal static string LTR {
            get {
                return ResourceManager.GetString("LTR", resourceCulture);
            }
        }

        internal static string MIS {
            get {
                return ResourceManager.GetString("MIS", resourceCulture);
            }
        }

        internal static string MSC {
            get {
                return ResourceManager.GetString("MSC", resourceCulture);
            }
        }

        internal static string MSP {
            get {
                return ResourceManager.GetString("MSP", resourceCulture);
            }
        }

        internal static string RVA {
            get {
                return ResourceManager.GetString("RVA", resourceCulture);
            }
        }
    }
}
