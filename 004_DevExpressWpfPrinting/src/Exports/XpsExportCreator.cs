/*
 * Writes an XPS export into an open file stream by passing the stream and the options, cast to
 * XpsExportOptions, to the exporter; any other options type makes the cast throw.
 */
using System.IO;
using System.Windows.Xps;
using System.Windows.Xps.Serialization;
using System.Windows;
using System.Windows.Xps.Packaging;
using DevExpress.XtraPrinting.Export;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Native;
using DevExpress.Wpf.Printing.Native;

namespace DevExpress.Wpf.Printing.Exports {
	class XpsExportCreator : FileExportCreator {
        protected override void DoExport(IExporter exporter, FileStream fs, ExportOptionsBase options) {
            exporter.ExportToXps(fs, (XpsExportOptions)options);
        }		
	}
}
