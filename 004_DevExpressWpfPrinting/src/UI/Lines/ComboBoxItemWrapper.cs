/*
 * Pairs a value with display text that the converter computes once at construction. Equality and
 * hashing use only the value, so wrappers of equal values match whatever their text.
 */
using System;
using DevExpress.XtraPrinting.Native.Lines;
namespace DevExpress.Wpf.Printing.UI.Lines {
	class ComboBoxItemWrapper {
		string text;
		public object Value { get; private set; }
		public string Text { get { return text; } }
		public ComboBoxItemWrapper(object value, IStringConverter converter) {
			Value = value;
			text = converter.ConvertToString(Value);
		}
		public override bool Equals(object obj) {
			ComboBoxItemWrapper item = obj as ComboBoxItemWrapper;
			if(item != null) return item.Value.Equals(Value);
			return base.Equals(obj);
		}
		public override int GetHashCode() {
			return Value.GetHashCode();
		}
	}
}
