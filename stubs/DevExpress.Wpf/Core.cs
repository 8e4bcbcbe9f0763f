// Stand-in for core helper types of the DevExpress WPF library that 004/005 call or derive from;
// not the real library. Compiled into 005's assembly.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace DevExpress.Wpf.Core {
	[AttributeUsage(AttributeTargets.Class)]
	public class DXToolboxBrowsableAttribute : Attribute {
		public DXToolboxBrowsableAttribute() : this(true) { }
		public DXToolboxBrowsableAttribute(bool browsable) { }
	}
	public class DXBrowsableAttribute : Attribute {
		public DXBrowsableAttribute(bool browsable) { }
	}
	/// <summary>
	/// An adorner that shows one child over the adorned element.
	/// </summary>
	public class AdornerContainer : Adorner {
		public AdornerContainer(UIElement adornedElement, UIElement child) : base(adornedElement) {
			Child = child;
			AddVisualChild(child);
		}
		public UIElement Child { get; private set; }
		protected override int VisualChildrenCount { get { return Child == null ? 0 : 1; } }
		protected override Visual GetVisualChild(int index) { return Child; }
		protected override Size MeasureOverride(Size constraint) {
			Child.Measure(constraint);
			return Child.DesiredSize;
		}
		protected override Size ArrangeOverride(Size finalSize) {
			Child.Arrange(new Rect(finalSize));
			return finalSize;
		}
	}
}
namespace DevExpress.Wpf.Core.Native {
	public static class LayoutHelper {
		public static DependencyObject GetParent(DependencyObject d) {
			if(d is Visual || d is Visual3D)
				return VisualTreeHelper.GetParent(d) ?? LogicalTreeHelper.GetParent(d);
			return LogicalTreeHelper.GetParent(d);
		}
		static UIElement GetSingleChild(FrameworkElement element) {
			return VisualTreeHelper.GetChildrenCount(element) > 0 ? VisualTreeHelper.GetChild(element, 0) as UIElement : null;
		}
		public static Size MeasureElementWithSingleChild(FrameworkElement element, Size constraint) {
			UIElement child = GetSingleChild(element);
			if(child == null) return new Size();
			child.Measure(constraint);
			return child.DesiredSize;
		}
		public static Size ArrangeElementWithSingleChild(FrameworkElement element, Size finalSize, Point position) {
			UIElement child = GetSingleChild(element);
			if(child != null)
				child.Arrange(new Rect(position, child.DesiredSize));
			return finalSize;
		}
		public static Rect GetRelativeElementRect(UIElement element, UIElement parent) {
			return element.TransformToVisual(parent).TransformBounds(new Rect(element.RenderSize));
		}
	}
	public class EmptyEnumerator : IEnumerator {
		public static readonly EmptyEnumerator Instance = new EmptyEnumerator();
		public object Current { get { throw new InvalidOperationException(); } }
		public bool MoveNext() { return false; }
		public void Reset() { }
	}
	/// <summary>
	/// This stub's generic event arguments carry no data, unlike the DevExpress class of the same
	/// name, which carries the old and new values of the changed property.
	/// </summary>
	public class DependencyPropertyChangedEventArgs<T> : EventArgs {
	}
}
namespace DevExpress.Wpf.Core.Serialization {
	/// <summary>
	/// These serialization event arguments carry no properties in this stub, unlike the DevExpress
	/// ones, whose arguments describe the property, item or layout being handled.
	/// </summary>
	public class AllowPropertyEventArgs : EventArgs { }
	public class BeforeLoadLayoutEventArgs : EventArgs { }
	public class CustomGetSerializablePropertiesEventArgs : EventArgs { }
	public class EndDeserializingEventArgs : EventArgs { }
	public class LayoutUpgradeEventArgs : EventArgs { }
	public class ResetPropertyEventArgs : EventArgs { }
	public class StartDeserializingEventArgs : EventArgs { }
	public class XtraCreateCollectionItemEventArgs : EventArgs { }
	public class XtraFindCollectionItemEventArgs : EventArgs { }
	public class XtraItemRoutedEventArgs : EventArgs { }
	public class XtraPropertyInfoEventArgs : EventArgs { }
	public class XtraShouldSerailizeCollectionItemEventArgs : EventArgs { }
}
namespace DevExpress.Wpf.Core.ThemeWheel {
	public class ColorWheelPresenterItem {
		public int ZIndex { get; set; }
	}
	public class ColorWheelPresenterDefaultItem : ColorWheelPresenterItem {
		public int Index { get; set; }
		public Color Color { get; set; }
		public bool Selected { get; set; }
		public bool Highlighted { get; set; }
		public virtual Size ClientSize { get { return new Size(20, 20); } }
	}
	/// <summary>
	/// Holds the wheel's items and edit mode; the drawing and dragging of the items is not rebuilt,
	/// so its events are not raised.
	/// </summary>
	public class ColorWheelPresenter : FrameworkElement {
		public ColorWheelControl.EditModes EditMode { get; set; }
		public ColorWheelPresenterItem[] Items { get; set; }
		public event Action<ColorWheelPresenter, ColorWheelPresenterItem, ColorWheelPresenterItem> HotItemChanged;
		public event Action<ColorWheelPresenter, ColorWheelPresenterItem> ItemDragStarted;
		public event Action<ColorWheelPresenter, ColorWheelPresenterItem, Color> ItemDragDelta;
		public event Action<ColorWheelPresenter, ColorWheelPresenterItem> ItemDragEnded;
	}
}
namespace DevExpress.Wpf.Bars {
	/// <summary>
	/// Nothing here goes beyond a plain ContentControl, unlike the DevExpress BarManager, which
	/// supplies the bars and menus for its content.
	/// </summary>
	public class BarManager : ContentControl {
	}
}
namespace DevExpress.Wpf.Editors {
	/// <summary>
	/// A text box whose EditValue follows its text and sets it.
	/// </summary>
	public class TextEdit : TextBox {
		public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register("EditValue", typeof(object), typeof(TextEdit),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TextEdit)d).Text = Convert.ToString(e.NewValue)));
		public object EditValue {
			get { return GetValue(EditValueProperty); }
			set { SetValue(EditValueProperty, value); }
		}
		protected override void OnTextChanged(TextChangedEventArgs e) {
			base.OnTextChanged(e);
			EditValue = Text;
		}
	}
}
