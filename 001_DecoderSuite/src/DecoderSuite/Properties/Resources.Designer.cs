namespace DecoderSuite.Properties {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DecoderSuite.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AvailHtml {
            get {
                return ResourceManager.GetString("AvailHtml", resourceCulture);
            }
        }
        
        internal static string AvailText {
            get {
                return ResourceManager.GetString("AvailText", resourceCulture);
            }
        }
        
        internal static string NCBLHtml {
            get {
                return ResourceManager.GetString("NCBLHtml", resourceCulture);
            }
        }
        
        internal static string NCBLText {
            get {
                return ResourceManager.GetString("NCBLText", resourceCulture);
            }
        }
        
        internal static string ShoppingHtml {
            get {
                return ResourceManager.GetString("ShoppingHtml", resourceCulture);
            }
        }
        
        internal static string ShoppingText {
            get {
                return ResourceManager.GetString("ShoppingText", resourceCulture);
            }
        }
        
        internal static string TimeTableHtml {
            get {
                return ResourceManager.GetString("TimeTableHtml", resourceCulture);
            }
        }
        
        internal static string TimeTableText {
            get {
                return ResourceManager.GetString("TimeTableText", resourceCulture);
            }
        }
    }
}
