/*
 * Brings a printing VisualBrick's style in line with a WPF dependency object.
 */
using System.Windows;
using DevExpress.Wpf.Printing;
using DevExpress.XtraPrinting;
namespace DevExpress.Wpf.Printing.Native {
	public interface IBrickStyleSynchronizer {
		void Sync(VisualBrick brick, DependencyObject obj);
	}
}
