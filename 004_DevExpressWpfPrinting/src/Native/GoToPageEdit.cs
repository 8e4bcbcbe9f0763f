/*
 * Page-number box whose DataContext must be a PrintPreview. Enter commits the typed value through
 * the EditValue binding and moves focus to the preview. Losing keyboard focus resets the text to
 * the preview's SelectedPageNumber, so an uncommitted entry is discarded.
 */
namespace DevExpress.Wpf.Printing.Native {
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using DevExpress.Wpf.Core;
	using DevExpress.Wpf.Editors;
	using DevExpress.Wpf.Printing.UI;

	[DXToolboxBrowsable(false)]
	public class GoToPageEdit : TextEdit {
		static GoToPageEdit() {
			Type type = typeof(GoToPageEdit);
			DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
		}
		public GoToPageEdit() {
			KeyUp += new KeyEventHandler(GoToPageEdit_KeyUp);
			GotMouseCapture += new MouseEventHandler(GoToPageEdit_GotMouseCapture);
			LostKeyboardFocus += new KeyboardFocusChangedEventHandler(GoToPageEdit_LostKeyboardFocus);
		}
		void GoToPageEdit_KeyUp(object sender, KeyEventArgs e) {
			if(e.Key == Key.Return) {
				// Requires EditValue to be bound, because GetBindingExpression returns null
				// otherwise.
				var binding = GetBindingExpression(EditValueProperty);
				binding.UpdateSource();
				((PrintPreview)DataContext).Focus();
			}
		}
		void GoToPageEdit_GotMouseCapture(object sender, MouseEventArgs e) {
			// Selecting everything lets a click followed by typing replace the whole number.
			this.SelectAll();
		}
		void GoToPageEdit_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
			EditValue = ((PrintPreview)DataContext).SelectedPageNumber;
		}
	}
}
