// Stand-in for the DevExpress.XtraPrinting export options that 004 calls; not the real library.
using System;
using System.Collections.Generic;
using System.IO.Packaging;

namespace DevExpress.XtraPrinting {
	public class ExportOptionsBase {
	}
	/// <summary>
	/// Export options kept by their type.
	/// </summary>
	public class ExportOptions {
		protected Dictionary<Type, ExportOptionsBase> options = new Dictionary<Type, ExportOptionsBase>();
	}
	public class XpsDocumentOptions {
		public string Creator { get; set; }
		public string Category { get; set; }
		public string Title { get; set; }
		public string Subject { get; set; }
		public string Keywords { get; set; }
		public string Version { get; set; }
		public string Description { get; set; }
	}
	public class XpsExportOptions : ExportOptionsBase {
		/// <summary>
		/// Empty means every page.
		/// </summary>
		public string PageRange { get; set; } = string.Empty;
		public CompressionOption Compression { get; set; } = CompressionOption.Normal;
		public XpsDocumentOptions DocumentOptions { get; } = new XpsDocumentOptions();
	}
	public class CsvExportOptions : ExportOptionsBase { }
	public class HtmlExportOptions : ExportOptionsBase { }
	public class ImageExportOptions : ExportOptionsBase { }
	public class MhtExportOptions : ExportOptionsBase { }
	public class PdfExportOptions : ExportOptionsBase { }
	public class RtfExportOptions : ExportOptionsBase { }
	public class TextExportOptions : ExportOptionsBase { }
	public class XlsExportOptions : ExportOptionsBase { }
	public class XlsxExportOptions : ExportOptionsBase { }
	public class EmailOptions { }
	public class PdfPasswordSecurityOptions { }
}
