/*
 * Binds a line to one property of one object through a PropertyDescriptor, reading and writing the
 * value through it. ValueChanged is raised only when a set actually changes the value.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Native.Lines;
using DevExpress.XtraPrinting.Localization;
namespace DevExpress.Wpf.Printing.UI.Lines {
	abstract class PropertyLine : LineBase {
		public event EventHandler ValueChanged;
		PropertyDescriptor property;
		object obj;
		public PropertyDescriptor Property { get { return property; } }
		public object Value {
			get { return property.GetValue(obj); }
			set {
				// object.Equals handles nulls, so assigning an equal value, including null over
				// null, neither writes the property nor raises ValueChanged.
				if(object.Equals(value, Value)) return;
				property.SetValue(obj, value);
				OnValueSet();
			}
		}
		protected PropertyLine(PropertyDescriptor property, object obj) {
			this.property = property;
			this.obj = obj;
		}
		public override void RefreshContent() {
			// Applies only to export options objects whose property has a converter: the content
			// is enabled exactly when that converter accepts strings. In every other case
			// IsEnabled is left as it is.
			if(obj is ExportOptionsBase && property.Converter != null)
				Content.IsEnabled = property.Converter.CanConvertFrom(new RuntimeTypeDescriptorContext(property, obj), typeof(string));
		}
		protected virtual void OnValueSet() {
			if(ValueChanged != null)
				ValueChanged(this, EventArgs.Empty);
		}
	}
}
