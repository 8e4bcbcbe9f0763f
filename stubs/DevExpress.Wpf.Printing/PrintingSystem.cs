// Stand-in for the WPF printing types of the DevExpress library that 004 calls; not the real
// library. Compiled into 004's assembly. No printing engine stands behind it: a document has no
// pages unless the caller gives it some, and preview, print and export of data nodes are refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DevExpress.Wpf.Printing.UI;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.DataNodes;

namespace DevExpress.Wpf.Printing {
	public class PrintingSystem : PrintingSystemBase {
		public IDocumentPaginatorSource PaginatorSource { get; set; }
	}
	public interface IRootDataNodeSource {
		DataTemplate ItemTemplate { get; }
		RowsContainer RowsContainer { get; }
	}
	/// <summary>
	/// Makes the element of one row: its template applied to its data.
	/// </summary>
	public class RowsContainer {
		public virtual FrameworkElement CreateRowElement(DataTemplate template, object content, bool isDetail) {
			return new ContentPresenter { ContentTemplate = template, Content = content };
		}
	}
	public class VisualDataNodeLink : IDisposable {
		public VisualDataNodeLink(IRootDataNodeSource source) {
		}
		public string DocumentName { get; set; }
		static void Refuse() {
			throw new NotSupportedException("The printing engine is not part of this stand-in.");
		}
		public void ShowPrintPreview(FrameworkElement owner, string title) { Refuse(); }
		public void ShowPrintPreviewDialog(Window owner, string title) { Refuse(); }
		public void Print() { Refuse(); }
		public void PrintDirect() { Refuse(); }
		public void PrintDirect(PrintQueue queue) { Refuse(); }
		// Each export takes a Stream or a file path.
		public void ExportToCsv(object target, CsvExportOptions options) { Refuse(); }
		public void ExportToHtml(object target, HtmlExportOptions options) { Refuse(); }
		public void ExportToImage(object target, ImageExportOptions options) { Refuse(); }
		public void ExportToMht(object target, MhtExportOptions options) { Refuse(); }
		public void ExportToPdf(object target, PdfExportOptions options) { Refuse(); }
		public void ExportToRtf(object target, RtfExportOptions options) { Refuse(); }
		public void ExportToText(object target, TextExportOptions options) { Refuse(); }
		public void ExportToXls(object target, XlsExportOptions options) { Refuse(); }
		public void ExportToXlsx(object target, XlsxExportOptions options) { Refuse(); }
		public void ExportToXps(object target, XpsExportOptions options) { Refuse(); }
		public void Dispose() { }
	}
	public enum ZoomFitMode { PageWidth, PageHeight, WholePage, TwoPages }
	public enum PrintPreviewThemeKey { }
	public enum PrintPreviewStringId { MsgCaption, CurrentPageDisplayFormat, ZoomDisplayFormat, ZoomToPageWidth, ZoomToPageHeight, ZoomToWholePage, ZoomToTwoPages }
	public static class PrintPreviewLocalizer {
		public static string GetString(PrintPreviewStringId id) {
			switch(id) {
				case PrintPreviewStringId.MsgCaption: return "Print Preview";
				case PrintPreviewStringId.CurrentPageDisplayFormat: return "Page {0} of {1}";
				case PrintPreviewStringId.ZoomDisplayFormat: return "{0}%";
				case PrintPreviewStringId.ZoomToPageWidth: return "Page Width";
				case PrintPreviewStringId.ZoomToPageHeight: return "Page Height";
				case PrintPreviewStringId.ZoomToWholePage: return "Whole Page";
				case PrintPreviewStringId.ZoomToTwoPages: return "Two Pages";
				default: return id.ToString();
			}
		}
	}
	public class PrintPreviewCommand : RoutedCommand {
		public PrintPreviewCommand(PrintingSystemCommand id) : base(id.ToString(), typeof(PrintPreviewCommands)) {
			Id = id;
		}
		public PrintingSystemCommand Id { get; private set; }
	}
	public static class PrintPreviewCommands {
		static readonly Dictionary<PrintingSystemCommand, PrintPreviewCommand> commands = new Dictionary<PrintingSystemCommand, PrintPreviewCommand>();
		static PrintPreviewCommands() {
			foreach(PrintingSystemCommand id in Enum.GetValues(typeof(PrintingSystemCommand)))
				commands.Add(id, new PrintPreviewCommand(id));
		}
		public static IEnumerable<PrintingSystemCommand> AllCommandIds { get { return commands.Keys; } }
		public static ICommand GetCommandById(PrintingSystemCommand id) {
			return commands[id];
		}
	}
	public class PrintPreviewProgressReflector : ProgressReflector {
		public PrintPreviewProgressReflector(PrintPreview preview) {
		}
	}
	/// <summary>
	/// Runs the preview's print commands; export and send need the engine, which is not here.
	/// </summary>
	public class PSCommandHandler {
		readonly PrintPreview preview;
		/// <summary>
		/// This stub does not keep the ps argument, and ExportOrSendInProgress is never set, so it
		/// stays false.
		/// </summary>
		public PSCommandHandler(PrintingSystem ps, PrintPreview preview) {
			this.preview = preview;
		}
		public bool ExportOrSendInProgress { get; private set; }
		public void HandleCommand(PrintingSystemCommand command) {
			if(command == PrintingSystemCommand.Print)
				preview.Print();
			else if(command == PrintingSystemCommand.PrintDirect)
				preview.PrintDirect();
		}
	}
	/// <summary>
	/// Prints a paginator through the WPF print dialog, or straight to the default printer.
	/// </summary>
	public class DocumentPrinter {
		public event EventHandler Started;
		public event EventHandler Completed;
		public bool Active { get; private set; }
		/// <summary>
		/// This stub ignores pageSettings and showProgress; it prints with the print dialog's own
		/// page settings and shows no progress window.
		/// </summary>
		public void Print(DocumentPaginator paginator, XtraPageSettingsBase pageSettings, string documentName, bool showProgress) {
			var dialog = new PrintDialog();
			if(dialog.ShowDialog() == true)
				Run(dialog, paginator, documentName);
		}
		public void PrintDirect(DocumentPaginator paginator, XtraPageSettingsBase pageSettings, string documentName, bool showProgress) {
			Run(new PrintDialog(), paginator, documentName);
		}
		void Run(PrintDialog dialog, DocumentPaginator paginator, string documentName) {
			Active = true;
			Started?.Invoke(this, EventArgs.Empty);
			try {
				dialog.PrintDocument(paginator, documentName ?? string.Empty);
			} finally {
				Active = false;
				Completed?.Invoke(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// A job handed to the print dialog runs to its end; there is nothing to cancel.
		/// </summary>
		public void CancelPrint() {
		}
	}
}
namespace DevExpress.Wpf.Printing.DataNodes {
	public abstract class VisualNodeBase : IDataNode {
		protected VisualNodeBase(IDataNode parent, int index) {
			Index = index;
			var parentNode = parent as VisualNodeBase;
			Root = parentNode != null ? parentNode.Root : parent as IRootDataNodeSource;
		}
		public int Index { get; private set; }
		protected IRootDataNodeSource Root { get; private set; }
		public abstract bool CanGetChild(int index);
		protected abstract IDataNode CreateChildNode(int index);
	}
}
