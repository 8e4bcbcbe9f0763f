/*
 * An abstract line with header and content elements that follows the standard dispose pattern.
 * Dispose() calls Dispose(true) and suppresses finalization, while the finalizer calls
 * Dispose(false), so subclasses free managed state only when disposing is true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Native.Lines;
using DevExpress.XtraPrinting.Localization;
namespace DevExpress.Wpf.Printing.UI.Lines {
	abstract class LineBase : ILine, IDisposable {
		public abstract UIElement Header { get; }
		public abstract UIElement Content { get; }
		public abstract void SetText(string text);
		public abstract void RefreshContent();
		protected abstract void Dispose(bool disposing);
		~LineBase() {
			Dispose(false);
		}
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
