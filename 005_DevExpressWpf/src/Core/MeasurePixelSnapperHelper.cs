/*
 * Snaps both dimensions of a measured size to whole numbers as the SnapperType selects.
 */
namespace DevExpress.Wpf.Core {
	using System.Windows;

	using System;
	public static class MeasurePixelSnapperHelper {
		public static Size MeasureOverride(Size result, SnapperType snapper) {
			// Any value other than Ceil or Floor falls to Math.Round, which rounds midpoints to
			// even, so 2.5 becomes 2.
			if (snapper == SnapperType.Ceil)
				return new Size(Math.Ceiling(result.Width), Math.Ceiling(result.Height));
			else if (snapper == SnapperType.Floor)
				return new Size(Math.Floor(result.Width), Math.Floor(result.Height));
			else
				return new Size(Math.Round(result.Width), Math.Round(result.Height));
		}
	}
}
