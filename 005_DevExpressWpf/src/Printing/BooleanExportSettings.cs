/*
 * Attached nullable-bool IsChecked setting, read and written through static accessors. It is null
 * by default, so an element where it was never set can be told apart from one set to true or
 * false.
 */
using System.Windows;

namespace DevExpress.Wpf.Printing {
	public static class BooleanExportSettings {
		#region Dependency Properties

		public static readonly DependencyProperty IsCheckedProperty =
			DependencyProperty.RegisterAttached("IsChecked", typeof(bool?), typeof(BooleanExportSettings), new UIPropertyMetadata(null));


		public static bool? GetIsChecked(DependencyObject obj) {
			return (bool?)obj.GetValue(IsCheckedProperty);
		}
		public static void SetIsChecked(DependencyObject obj, bool? value) {
			obj.SetValue(IsCheckedProperty, value);
		}

		#endregion
	}

}
