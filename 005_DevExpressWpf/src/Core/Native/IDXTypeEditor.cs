/*
 * Contract for editing a value, given the Window that should own any UI the editor opens.
 */
using System.Windows;
namespace DevExpress.Wpf.Core.Native {
	public interface IDXTypeEditor {
		void Edit(object value, Window ownerWindow);
	}
}
