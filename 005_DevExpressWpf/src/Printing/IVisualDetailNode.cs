/*
 * Printing data node that also supplies the WPF element rendered as its detail.
 */
using DevExpress.XtraPrinting.DataNodes;
using System.Windows;
namespace DevExpress.Wpf.Printing {
	public interface IVisualDetailNode : IDataNode {
		FrameworkElement GetDetail();
	}
}
