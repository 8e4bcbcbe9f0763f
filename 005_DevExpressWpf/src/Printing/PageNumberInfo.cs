/*
 * Declares the inherited attached int properties Current and Total, both 0 by default. Setting
 * them on an element lets every descendant read the values through GetCurrent and GetTotal unless
 * it sets its own. An element with no ancestor that sets them reads 0.
 */
using System.Windows;

namespace DevExpress.Wpf.Printing {
	public static class PageNumberInfo {
		#region Dependency Properties

		public static readonly DependencyProperty CurrentProperty =
			DependencyProperty.RegisterAttached("Current", typeof(int), typeof(PageNumberInfo), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.Inherits));

		public static int GetCurrent(DependencyObject obj) {
			return (int)obj.GetValue(CurrentProperty);
		}
		public static void SetCurrent(DependencyObject obj, int value) {
			obj.SetValue(CurrentProperty, value);
		}

		public static readonly DependencyProperty TotalProperty =
			DependencyProperty.RegisterAttached("Total", typeof(int), typeof(PageNumberInfo), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.Inherits));

		public static int GetTotal(DependencyObject obj) {
			return (int)obj.GetValue(TotalProperty);
		}
		public static void SetTotal(DependencyObject obj, int value) {
			obj.SetValue(TotalProperty, value);
		}
		#endregion
	}
}
