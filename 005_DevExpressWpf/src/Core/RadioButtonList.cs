/*
 * A ListBox subtype that adds no members of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
namespace DevExpress.Wpf.Core {
	public class RadioButtonList : ListBox {
		public RadioButtonList() { }
	}
}
