/*
 * Wraps the adorned element with a gray Border at 25% opacity, passed to AdornerContainer as its
 * child.
 */
namespace DevExpress.Wpf.Core.FrameworkElements {
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Controls;

	public class AdornerBorder : AdornerContainer {
		public AdornerBorder(System.Windows.UIElement adornedElement)
			: base(adornedElement, new Border { Opacity = 0.25, Background = Brushes.Gray }) {
		}
	}
}
