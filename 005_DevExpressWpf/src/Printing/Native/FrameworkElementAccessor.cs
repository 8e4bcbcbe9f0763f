/*
 * Wraps a factory for a FrameworkElement. The FrameworkElement property calls the factory once and
 * caches the result, while CloneFrameworkElement calls it again on every call. The class also
 * declares the AssociatedBrick attached property, null by default, which links an element to a
 * VisualBrick.
 */
using System.Windows;
using System;
using DevExpress.XtraPrinting;
namespace DevExpress.Wpf.Printing.Native {
	public class FrameworkElementAccessor {
		public static readonly DependencyProperty AssociatedBrickProperty =
	   DependencyProperty.RegisterAttached("AssociatedBrick", typeof(VisualBrick), typeof(FrameworkElementAccessor), new UIPropertyMetadata(null));
		public static VisualBrick GetAssociatedBrick(DependencyObject obj) {
			return (VisualBrick)obj.GetValue(AssociatedBrickProperty);
		}
		public static void SetAssociatedBrick(DependencyObject obj, VisualBrick value) {
			obj.SetValue(AssociatedBrickProperty, value);
		}
		FrameworkElement frameworkElement;
		public FrameworkElement FrameworkElement {
			get {
				// A null result is not cached, so the factory runs again on the next read.
				if(frameworkElement == null)
					frameworkElement = getFrameworkElement();
				return frameworkElement;
			}
		}
		Func<FrameworkElement> getFrameworkElement;
		public FrameworkElement CloneFrameworkElement() {
			return getFrameworkElement();
		}
		public FrameworkElementAccessor(Func<FrameworkElement> getFrameworkElement) {
			if(getFrameworkElement == null)
				throw new ArgumentNullException("getFrameworkElement");
			this.getFrameworkElement = getFrameworkElement;
		}
	}
}
