/*
 * Resource image markup extension that gives its base its own type, the joined
 * "DevExpress.Wpf.Printing.v9.3" prefix and the requested resource name.
 */
namespace DevExpress.Wpf.Printing {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using DevExpress.Wpf.Core;
    using DevExpress.Wpf.Printing.UI;
    
    public class PrintingResourceImageExtension : ResourceImageExtension {
        public PrintingResourceImageExtension(string resourceName)
            : base(typeof(PrintingResourceImageExtension), string.Format("{0}{1}", "DevExpress.Wpf.Printing", ".v9.3"), resourceName) {
        }
    }
}
