// Stand-in for the DevExpress.XtraPrinting.Native/.Export/.Native.Lines types that 004 calls or
// overrides; not the real library. No printing engine stands behind it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraPrinting.Native;

namespace DevExpress.XtraPrinting.Native {
	public class NoTextExportTextBrick : VisualBrick {
	}
	public enum PSMessageBoxButtons { OK, OKCancel, YesNoCancel = 3, YesNo }
	public abstract class PSMessageBoxBase {
		public abstract DialogResult Show(string text, string caption, PSMessageBoxButtons buttons, MessageBoxIcon icon, DialogResult defaultResult);
		public abstract string GetCaption();
	}
	/// <summary>
	/// Keeps the enabled state of the print commands in step with the document.
	/// </summary>
	public abstract class CommandSetBase {
		static readonly PrintingSystemCommand[] documentCommands = {
			PrintingSystemCommand.Print, PrintingSystemCommand.PrintDirect, PrintingSystemCommand.Export, PrintingSystemCommand.Send };
		public bool Dirty { get; set; }
		protected abstract bool ContainsCommand(PrintingSystemCommand command);
		protected abstract void EnableCommand(bool value, PrintingSystemCommand command);
		protected abstract bool HasEnabledCommand(PrintingSystemCommand[] commands);
		protected abstract void SetCommandVisibilityCore(PrintingSystemCommand command, CommandVisibility visibility, Priority priority, PrintingSystemBase ps);
		/// <summary>
		/// The document commands are enabled while the document has pages.
		/// </summary>
		public void UpdateCommands(int pageIndex, float zoom, float minZoom, float maxZoom, bool isMetafile, Document document) {
			bool hasPages = document != null && document.PageCount > 0;
			foreach(PrintingSystemCommand command in documentCommands)
				if(ContainsCommand(command))
					EnableCommand(hasPages, command);
		}
		public void UpdateStopPageBuildingCommand(bool enabled, PrintingSystemBase ps) {
		}
		public void UpdateOpenAndClosePreviewCommands(bool enabled) {
		}
	}
	/// <summary>
	/// Builds pages one step at a time; the stand-in has no pages to build, so a step calls the
	/// after-build procedure.
	/// </summary>
	public abstract class BackgroundPageBuildEngine {
		readonly MethodInvoker afterBuildProc;
		protected BackgroundPageBuildEngine(MethodInvoker afterBuildProc) {
			this.afterBuildProc = afterBuildProc;
		}
		protected abstract void BuildPageInBackground();
		protected abstract void StartBackgroundBuild();
		protected abstract void StopBackgroundBuild();
		protected void BuildPage() {
			StopBackgroundBuild();
			afterBuildProc?.Invoke();
		}
		protected void DoBackgroundBuild() {
			BuildPageInBackground();
		}
	}
	public interface IExporter {
		void ExportToXps(Stream stream, XpsExportOptions options);
	}
	public static class PageRangeParser {
		/// <summary>
		/// "1-3, 5" gives the 0-based indices 0, 1, 2, 4; an empty range gives every page. Pages
		/// outside 1..pageCount are dropped.
		/// </summary>
		public static int[] GetIndices(string range, int pageCount) {
			var indices = new List<int>();
			if(string.IsNullOrWhiteSpace(range)) range = "1-" + pageCount;
			foreach(string part in range.Split(',')) {
				string[] bounds = part.Split('-');
				int first, last;
				if(!int.TryParse(bounds[0], out first) || !int.TryParse(bounds[bounds.Length - 1], out last)) continue;
				for(int page = first; page <= last; page++)
					if(page >= 1 && page <= pageCount && !indices.Contains(page - 1))
						indices.Add(page - 1);
			}
			return indices.ToArray();
		}
	}
	public static class PSCommandHelper {
		public static bool IsExportCommand(PrintingSystemCommand command) {
			return command == PrintingSystemCommand.Export;
		}
		public static bool IsSendCommand(PrintingSystemCommand command) {
			return command == PrintingSystemCommand.Send;
		}
	}
}
namespace DevExpress.XtraPrinting.Native.Lines {
	public interface ILine {
	}
	public interface IStringConverter {
		string ConvertToString(object value);
	}
	public class RuntimeTypeDescriptorContext : ITypeDescriptorContext {
		public RuntimeTypeDescriptorContext(PropertyDescriptor propertyDescriptor, object instance) {
			PropertyDescriptor = propertyDescriptor;
			Instance = instance;
		}
		public IContainer Container { get { return null; } }
		public object Instance { get; }
		public PropertyDescriptor PropertyDescriptor { get; }
		public bool OnComponentChanging() { return true; }
		public void OnComponentChanged() { }
		public object GetService(Type serviceType) { return null; }
	}
}
namespace DevExpress.XtraPrinting.Export {
	public abstract class EmailSenderBase {
		protected abstract void SendCore(string[] files, EmailOptions options);
		/// <summary>
		/// The stand-in has no MAPI client.
		/// </summary>
		protected void SendViaMAPI(string[] files, EmailOptions options, IntPtr handle) {
			throw new NotSupportedException("Sending by MAPI is not part of this stand-in.");
		}
	}
	public abstract class FileExportCreator {
		protected abstract void DoExport(IExporter exporter, FileStream fs, ExportOptionsBase options);
	}
}
