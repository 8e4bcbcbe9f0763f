/*
 * Declares the inherited attached flags IsEven and IsLastOnPage, both false by default. Because of
 * the Inherits option, setting one on a row element makes it visible to every descendant unless a
 * descendant overrides it. Templates inside the row can then read it without binding to the row.
 */
using System.Windows;

namespace DevExpress.Wpf.Printing {
	public static class DataRowInfo {
		#region Dependency Properties

		public static readonly DependencyProperty IsEvenProperty =
			DependencyProperty.RegisterAttached("IsEven", typeof(bool), typeof(DataRowInfo), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

		public static bool GetIsEven(DependencyObject obj) {
			return (bool)obj.GetValue(IsEvenProperty);
		}
		public static void SetIsEven(DependencyObject obj, bool value) {
			obj.SetValue(IsEvenProperty, value);
		}

		public static readonly DependencyProperty IsLastOnPageProperty =
			DependencyProperty.RegisterAttached("IsLastOnPage", typeof(bool), typeof(DataRowInfo), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

		public static bool GetIsLastOnPage(DependencyObject obj) {
			return (bool)obj.GetValue(IsLastOnPageProperty);
		}
		public static void SetIsLastOnPage(DependencyObject obj, bool value) {
			obj.SetValue(IsLastOnPageProperty, value);
		}
		#endregion
	}
}
