/*
 * Printing group node that supplies WPF elements for its header and footer.
 */
using DevExpress.XtraPrinting.DataNodes;
using System.Windows;
namespace DevExpress.Wpf.Printing {
	public interface IVisualGroupNode : IGroupNode {
		FrameworkElement GetHeader();
		FrameworkElement GetFooter();
	}
}
