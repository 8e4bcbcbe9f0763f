/*
 * Adorner container that places its child at a stored Position. UpdateLocation records a new point
 * and asks the hosting AdornerLayer to redo layout, and ArrangeOverride then arranges the child at
 * that point with its desired size.
 */
namespace DevExpress.Wpf.Core {
	using System.Windows;
	using System.Windows.Documents;
	using DevExpress.Wpf.Core.Native;

	public class PositionedAdornerContainer : AdornerContainer {
		Point position;

		public PositionedAdornerContainer(UIElement adornedElement, UIElement child)
			: base(adornedElement, child) {
		}
		public Point Position {
			get { return position; }
		}
		public void UpdateLocation(Point newPos) {
			// An equal point returns early and skips a needless layer update.
			if (position.Equals(newPos))
				return;
			position = newPos;
			AdornerLayer adornerLayer = Parent as AdornerLayer;
			// When the container is not in an AdornerLayer, only the point is stored, and it is
			// used at the next arrange.
			if (adornerLayer != null)
				adornerLayer.Update(AdornedElement);
		}
		protected override Size MeasureOverride(Size constraint) {
			return LayoutHelper.MeasureElementWithSingleChild(this, constraint);
		}
		protected override Size ArrangeOverride(Size finalSize) {
			Child.Arrange(new Rect(position, Child.DesiredSize));
			return finalSize;
		}
	}
}
