/*
 * Attached settings Format and Kind for exporting page numbers, read and written through static
 * accessors on any DependencyObject. Format defaults to an empty string and Kind to NumberOfTotal.
 * Neither inherits, so each must be set on the element that reads it.
 */
using System.Windows;

namespace DevExpress.Wpf.Printing {

	public static class PageNumberExportSettings {
		#region Format

		public static readonly DependencyProperty FormatProperty =
			DependencyProperty.RegisterAttached("Format", typeof(string), typeof(PageNumberExportSettings), new UIPropertyMetadata(string.Empty));


		public static string GetFormat(DependencyObject obj) {
			return (string)obj.GetValue(FormatProperty);
		}
		public static void SetFormat(DependencyObject obj, string value) {
			obj.SetValue(FormatProperty, value);
		}

		#endregion

		#region Kind

		public static readonly DependencyProperty KindProperty =
			DependencyProperty.RegisterAttached("Kind", typeof(PageNumberKind), typeof(PageNumberExportSettings), new UIPropertyMetadata(PageNumberKind.NumberOfTotal));


		public static PageNumberKind GetKind(DependencyObject obj) {
			return (PageNumberKind)obj.GetValue(KindProperty);
		}
		public static void SetKind(DependencyObject obj, PageNumberKind value) {
			obj.SetValue(KindProperty, value);
		}
		#endregion
	}
}
