/*
 * Provides a scroll bar with a CornerRadius property for templates to use, and a ScrollViewer that
 * connects its template's scroll bars to itself. After the template is applied, each named scroll
 * bar found gets its orientation set and one-way bindings to the viewer's offset, scrollable
 * extent, viewport size and computed visibility.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows;
namespace DevExpress.Wpf.Core {
	public class DxScrollBar : ScrollBar {
		public static readonly DependencyProperty CornerRadiusProperty =
			DependencyProperty.Register("CornerRadius", typeof(CornerRadius),
				typeof(DxScrollBar), new FrameworkPropertyMetadata(default(CornerRadius)));
		public CornerRadius CornerRadius {
			get { return (CornerRadius)GetValue(CornerRadiusProperty); }
			set { SetValue(CornerRadiusProperty, value); }
		}
	}
	public class ScrollViewerBase : ScrollViewer {
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
			ScrollBar vScroll = GetTemplateChild("PART_VerticalScrollBar") as ScrollBar;
			// If the template lacks one of the named parts, that direction is left unbound.
			if(vScroll != null) {
				vScroll.Orientation = Orientation.Vertical;
				SetScrollBarBinding(vScroll, RangeBase.ValueProperty, ScrollViewer.VerticalOffsetProperty);
				SetScrollBarBinding(vScroll, RangeBase.MaximumProperty, ScrollViewer.ScrollableHeightProperty);
				SetScrollBarBinding(vScroll, ScrollBar.ViewportSizeProperty, ScrollViewer.ViewportHeightProperty);
				SetScrollBarBinding(vScroll, UIElement.VisibilityProperty, ScrollViewer.ComputedVerticalScrollBarVisibilityProperty);
			}
			ScrollBar hScroll = GetTemplateChild("PART_HorizontalScrollBar") as ScrollBar;
			if(hScroll != null) {
				hScroll.Orientation = Orientation.Horizontal;
				SetScrollBarBinding(hScroll, RangeBase.ValueProperty, ScrollViewer.HorizontalOffsetProperty);
				SetScrollBarBinding(hScroll, RangeBase.MaximumProperty, ScrollViewer.ScrollableWidthProperty);
				SetScrollBarBinding(hScroll, ScrollBar.ViewportSizeProperty, ScrollViewer.ViewportWidthProperty);
				SetScrollBarBinding(hScroll, UIElement.VisibilityProperty, ScrollViewer.ComputedHorizontalScrollBarVisibilityProperty);
			}
		}
		private void SetScrollBarBinding(ScrollBar scrollBar, DependencyProperty scrollBarProperty, DependencyProperty scrollViewerProperty) {
			scrollBar.SetBinding(scrollBarProperty,
				new System.Windows.Data.Binding(scrollViewerProperty.Name) { Source = this, Mode = System.Windows.Data.BindingMode.OneWay });
		}
	}
}
