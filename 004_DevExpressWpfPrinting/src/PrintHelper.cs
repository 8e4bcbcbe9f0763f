/*
 * Wraps an IRootDataNodeSource in a VisualDataNodeLink and performs one preview, print or export
 * operation through it in a single static call. Each overload family funnels into its most
 * specific overload. The shorter overloads fill in a null document name and title, or a freshly
 * constructed default options object. Print, direct print, every export and the modal preview
 * dispose the link when the operation returns or throws, so no link or state is kept between
 * calls. Only the preview paths set a document name, and the non-modal preview does not dispose
 * its link.
 */
using System.Windows;
using DevExpress.Wpf.Printing.DataNodes;
using System.Printing;
using DevExpress.XtraPrinting;
using System.IO;
using DevExpress.Wpf.Utils.Native;

namespace DevExpress.Wpf.Printing {
	public static class PrintHelper {
		/// <summary>
		/// The shorter preview overloads forward null for whatever name or title they omit, so all
		/// preview work happens in the four-argument overloads.
		/// </summary>
		public static void ShowPrintPreview(FrameworkElement owner, IRootDataNodeSource source) {
			ShowPrintPreview(owner, source, (string)null, (string)null);
		}
		public static void ShowPrintPreview(FrameworkElement owner, IRootDataNodeSource source, string documentName) {
			ShowPrintPreview(owner, source, documentName, (string)null);
		}
		/// <summary>
		/// The link created here is neither stored nor disposed by this method, unlike in
		/// ShowPrintPreviewDialog.
		/// </summary>
		public static void ShowPrintPreview(FrameworkElement owner, IRootDataNodeSource source, string documentName, string title) {
			CreateLink(source, documentName).ShowPrintPreview(owner, title);
		}
		/// <summary>
		/// Window derives from FrameworkElement, so overload resolution binds a Window argument to
		/// these overloads rather than the FrameworkElement ones. Both routes end in the link's
		/// ShowPrintPreview with the owner typed to match.
		/// </summary>
		public static void ShowPrintPreview(Window owner, IRootDataNodeSource source) {
			ShowPrintPreview(owner, source, (string)null);
		}
		public static void ShowPrintPreview(Window owner, IRootDataNodeSource source, string documentName) {
			ShowPrintPreview(owner, source, documentName, (string)null);
		}
		public static void ShowPrintPreview(Window owner, IRootDataNodeSource source, string documentName, string title) {
			CreateLink(source, documentName).ShowPrintPreview(owner, title);
		}
		public static void ShowPrintPreviewDialog(Window owner, IRootDataNodeSource source) {
			ShowPrintPreviewDialog(owner, source, (string)null, (string)null);
		}
		public static void ShowPrintPreviewDialog(Window owner, IRootDataNodeSource source, string documentName) {
			ShowPrintPreviewDialog(owner, source, documentName, (string)null);
		}
		/// <summary>
		/// The using block disposes the link after the modal dialog call returns, or if it throws.
		/// </summary>
		public static void ShowPrintPreviewDialog(Window owner, IRootDataNodeSource source, string documentName, string title) {
			using(VisualDataNodeLink link = CreateLink(source, documentName)) {
				link.ShowPrintPreviewDialog(owner, title);
			}
		}
		/// <summary>
		/// This is the only place a document name is applied, and a null name is assigned as it is.
		/// Print and the exports construct their links directly and never set DocumentName.
		/// </summary>
		static VisualDataNodeLink CreateLink(IRootDataNodeSource source, string documentName) {
			return new VisualDataNodeLink(source) {
				DocumentName = documentName
			};
		}
		/// <summary>
		/// Because of the using block, the link is disposed after Print returns, even if Print
		/// throws.
		/// </summary>
		public static void Print(IRootDataNodeSource source) {
			using(VisualDataNodeLink link = new VisualDataNodeLink(source)) {
				link.Print();
			}
		}
		/// <summary>
		/// This overload passes no queue to the link's PrintDirect; the overload below hands the
		/// link a specific System.Printing PrintQueue instead.
		/// </summary>
		public static void PrintDirect(IRootDataNodeSource source) {
			using(VisualDataNodeLink link = new VisualDataNodeLink(source)) {
				link.PrintDirect();
			}
		}
		public static void PrintDirect(IRootDataNodeSource source, PrintQueue queue) {
			using(VisualDataNodeLink link = new VisualDataNodeLink(source)) {
				link.PrintDirect(queue);
			}
		}
		/// <summary>
		/// Each export format has four overloads: stream or file path, each with or without
		/// options. The forms without options construct a new default options instance on every
		/// call, so no options object is shared between calls.
		/// </summary>
		public static void ExportToCsv(IRootDataNodeSource source, Stream stream) {
			ExportToCsv(source, stream, new CsvExportOptions());
		}
		/// <summary>
		/// The helper disposes only the link, never the stream the caller supplies, so the caller
		/// keeps ownership of it.
		/// </summary>
		public static void ExportToCsv(IRootDataNodeSource source, Stream stream, CsvExportOptions options) {
			using(VisualDataNodeLink link = new VisualDataNodeLink(source)) {
				link.ExportToCsv(stream, options);
			}
		}
		public static void ExportToCsv(IRootDataNodeSource source, string filePath) {
			ExportToCsv(source, filePath, new CsvExportOptions());
		}
		/// <summary>
		/// The file path goes straight to the link; this method does no path validation or
		/// directory creation of its own.
		/// </summary>
		public static void ExportToCsv(IRootDataNodeSource source, string filePath, CsvExportOptions options) {
			using(VisualDataNodeLink link = new VisualDataNodeLink(source)) {
				link.ExportToCsv(filePath, options);
			}
		}
		public static void ExportToHtml(IRootDataNodeSource source, Stream stream) {
			ExportToHtml(source, stream, new HtmlExportOptions());
		}
		public static void ExportToHtml(IRootDataNodeSource source, Stream stream, HtmlExportOptions options) {
			using(VisualDataNodeLink link = new VisualDataNodeLink(source)) {
				link.ExportToHtml(stream, options);
			}
		}
		public static void ExportToHtml(IRootDataNodeSource source, string filePath) {
			ExportToHtml(source, filePath, new HtmlExportOptions());
		}
		public static void ExportToHtml(IRootDataNodeSource source, string filePath, HtmlExportOptions options) {
			using(VisualDataNodeLink link = new VisualDataNodeLink(source)) {
				link.ExportToHtml(filePath, options);
			}
		}
		/// <summary>
		/// Image export follows the same pattern, and its settings come only from the
		/// ImageExportOptions passed in or defaulted here.
		/// </summary>
		public static void ExportToImage(IRootDataNodeSource source, Stream stream) {
			ExportToImage(source, stream, new ImageExportOptions());
		}
		public static void ExportToImage(IRootDataNodeSource source, Stream stream, ImageExportOptions options) {
			using(VisualDataNodeLink link = new VisualDataNodeLink(source)) {
				link.ExportToImage(stream, options);
			}
		}
		public static void ExportToImage(IRootDataNodeSource source, string filePath) {
			ExportToImage(source, filePath, new ImageExportOptions());
		}
		public static void ExportToImage(IRootDataNodeSource source, string filePath, ImageExportOptions options) {
			using(VisualDataNodeLink link = new VisualDataNodeLink(source)) {
				link.ExportToImage(filePath, options);
			}
		}
		public static void ExportToMht(IRootDataNodeSource source, Stream stream) {
			ExportToMht(source, stream, new MhtExportOptions());
		}
		public static void ExportToMht(IRootDataNodeSource source, Stream stream, MhtExportOptions options) {
			using(VisualDataNodeLink link = new VisualDataNodeLink(source)) {
				link.ExportToMht(stream, options);
			}
		}
		public static void ExportToMht(IRootDataNodeSource source, string filePath) {
			ExportToMht(source, filePath, new MhtExportOptions());
		}
		public static void ExportToMht(IRootDataNodeSource source, string filePath, MhtExportOptions options) {
			using(VisualDataNodeLink link = new VisualDataNodeLink(source)) {
				link.ExportToMht(filePath, options);
			}
		}
		/// <summary>
		/// A fresh link is created for each call, so consecutive exports of the same source share
		/// nothing but the source.
		/// </summary>
		public static void ExportToPdf(IRootDataNodeSource source, Stream stream) {
			ExportToPdf(source, stream, new PdfExportOptions());
		}
		public static void ExportToPdf(IRootDataNodeSource source, Stream stream, PdfExportOptions options) {
			using(VisualDataNodeLink link = new VisualDataNodeLink(source)) {
				link.ExportToPdf(stream, options);
			}
		}
		public static void ExportToPdf(IRootDataNodeSource source, string filePath) {
			ExportToPdf(source, filePath, new PdfExportOptions());
		}
		public static void ExportToPdf(IRootDataNodeSource source, string filePath, PdfExportOptions options) {
			using(VisualDataNodeLink link = new VisualDataNodeLink(source)) {
				link.ExportToPdf(filePath, options);
			}
		}
		public static void ExportToRtf(IRootDataNodeSource source, Stream stream) {
			ExportToRtf(source, stream, new RtfExportOptions());
		}
		public static void ExportToRtf(IRootDataNodeSource source, Stream stream, RtfExportOptions options) {
			using(VisualDataNodeLink link = new VisualDataNodeLink(source)) {
				link.ExportToRtf(stream, options);
			}
		}
		public static void ExportToRtf(IRootDataNodeSource source, string filePath) {
			ExportToRtf(source, filePath, new RtfExportOptions());
		}
		public static void ExportToRtf(IRootDataNodeSource source, string filePath, RtfExportOptions options) {
			using(VisualDataNodeLink link = new VisualDataNodeLink(source)) {
				link.ExportToRtf(filePath, options);
			}
		}
		/// <summary>
		/// Text options are defaulted per call in the same way as Csv, and the two families never
		/// share an options instance.
		/// </summary>
		public static void ExportToText(IRootDataNodeSource source, Stream stream) {
			ExportToText(source, stream, new TextExportOptions());
		}
		public static void ExportToText(IRootDataNodeSource source, Stream stream, TextExportOptions options) {
			using(VisualDataNodeLink link = new VisualDataNodeLink(source)) {
				link.ExportToText(stream, options);
			}
		}
		public static void ExportToText(IRootDataNodeSource source, string filePath) {
			ExportToText(source, filePath, new TextExportOptions());
		}
		public static void ExportToText(IRootDataNodeSource source, string filePath, TextExportOptions options) {
			using(VisualDataNodeLink link = new VisualDataNodeLink(source)) {
				link.ExportToText(filePath, options);
			}
		}
		/// <summary>
		/// Xls and Xlsx are separate families with their own options types, and neither forwards to
		/// the other.
		/// </summary>
		public static void ExportToXls(IRootDataNodeSource source, Stream stream) {
			ExportToXls(source, stream, new XlsExportOptions());
		}
		public static void ExportToXls(IRootDataNodeSource source, Stream stream, XlsExportOptions options) {
			using(VisualDataNodeLink link = new VisualDataNodeLink(source)) {
				link.ExportToXls(stream, options);
			}
		}
		public static void ExportToXls(IRootDataNodeSource source, string filePath) {
			ExportToXls(source, filePath, new XlsExportOptions());
		}
		public static void ExportToXls(IRootDataNodeSource source, string filePath, XlsExportOptions options) {
			using(VisualDataNodeLink link = new VisualDataNodeLink(source)) {
				link.ExportToXls(filePath, options);
			}
		}
		public static void ExportToXlsx(IRootDataNodeSource source, Stream stream) {
			ExportToXlsx(source, stream, new XlsxExportOptions());
		}
		public static void ExportToXlsx(IRootDataNodeSource source, Stream stream, XlsxExportOptions options) {
			using(VisualDataNodeLink link = new VisualDataNodeLink(source)) {
				link.ExportToXlsx(stream, options);
			}
		}
		public static void ExportToXlsx(IRootDataNodeSource source, string filePath) {
			ExportToXlsx(source, filePath, new XlsxExportOptions());
		}
		public static void ExportToXlsx(IRootDataNodeSource source, string filePath, XlsxExportOptions options) {
			using(VisualDataNodeLink link = new VisualDataNodeLink(source)) {
				link.ExportToXlsx(filePath, options);
			}
		}
		/// <summary>
		/// Xps uses the same pattern: default options when none are given, and the link is disposed
		/// after ExportToXps returns or throws.
		/// </summary>
		public static void ExportToXps(IRootDataNodeSource source, Stream stream) {
			ExportToXps(source, stream, new XpsExportOptions());
		}
		public static void ExportToXps(IRootDataNodeSource source, Stream stream, XpsExportOptions options) {
			using(VisualDataNodeLink link = new VisualDataNodeLink(source)) {
				link.ExportToXps(stream, options);
			}
		}
		public static void ExportToXps(IRootDataNodeSource source, string filePath) {
			ExportToXps(source, filePath, new XpsExportOptions());
		}
		public static void ExportToXps(IRootDataNodeSource source, string filePath, XpsExportOptions options) {
			using(VisualDataNodeLink link = new VisualDataNodeLink(source)) {
				link.ExportToXps(filePath, options);
			}
		}
	}
}
