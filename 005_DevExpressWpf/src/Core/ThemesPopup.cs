/*
 * Popup subclass that adds no behavior; its constructor is empty.
 */
namespace DevExpress.Wpf.Core {
	using System.Windows;
	using System.Windows.Controls.Primitives;
	
	public class ThemesPopup : Popup {
		public ThemesPopup() {
		}
	}
}
