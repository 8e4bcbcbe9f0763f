/*
 * Decorator that measures its child as usual, then snaps the desired size to whole units according
 * to SnapperType. SnapperType defaults to Ceil, and changing it triggers a remeasure.
 */
namespace DevExpress.Wpf.Core {
	using System.Windows;
	using System.Windows.Controls;

	public class MeasurePixelSnapper : Decorator {
		public static readonly DependencyProperty SnapperTypeProperty = DependencyProperty.Register("SnapperType", typeof(SnapperType), typeof(MeasurePixelSnapper), new FrameworkPropertyMetadata(SnapperType.Ceil, FrameworkPropertyMetadataOptions.AffectsMeasure));
		public SnapperType SnapperType {
			get { return (SnapperType)GetValue(SnapperTypeProperty); }
			set { SetValue(SnapperTypeProperty, value); }
		}
		protected override Size MeasureOverride(Size constraint) {
			// With Ceil, a measured size of 10.2 x 5.7 becomes 11 x 6.
			return MeasurePixelSnapperHelper.MeasureOverride(base.MeasureOverride(constraint), SnapperType);
		}
	}
}
