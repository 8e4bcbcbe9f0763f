/*
 * Decorator whose child stays in the visual tree but is detached from the logical tree, and whose
 * logical-children enumeration is always empty.
 */
namespace DevExpress.Wpf.Core {
	using System.Collections;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media.Media3D;
	using DevExpress.Wpf.Core.Native;
	using System.ComponentModel;
	
	public class NonLogicalDecorator : Decorator {
		[ DefaultValue((string)null) ]
		public override UIElement Child {
			get {
				return base.Child;
			}
			set {
				if (base.Child == value)
					return;
				base.Child = value;
				// The base setter adds the child logically, so removing it right after leaves only
				// the visual link.
				RemoveLogicalChild(value);
			}
		}
		protected override IEnumerator LogicalChildren { get { return EmptyEnumerator.Instance; } }
	}
}
