/*
 * Adds an XPS entry to the inherited options collection. The constructor registers a new
 * XpsExportOptions under its type key, and the Xps property reads it back by that same key.
 */
using System.CodeDom;
using System.ComponentModel;
using DevExpress.XtraPrinting;

namespace DevExpress.Wpf.Printing {
	public class ExportOptionsContainer : ExportOptions {
        [Description("Gets the settings used to specify export parameters when a document is exported to XPS format.")]
        public XpsExportOptions Xps { get { return (XpsExportOptions)options[typeof(XpsExportOptions)]; } }

        public ExportOptionsContainer() {
            options.Add(typeof(XpsExportOptions), new XpsExportOptions());                            
		}
	}
}
