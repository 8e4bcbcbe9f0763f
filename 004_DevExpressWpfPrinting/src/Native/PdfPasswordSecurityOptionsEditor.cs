/*
 * Edits a PdfPasswordSecurityOptions value in a modal dialog owned by the given window. A
 * presenter built over the options and the view is initialized before the dialog opens, and Edit
 * blocks until the dialog closes.
 */
namespace DevExpress.Wpf.Printing.Native {
	using System.Windows;
	using DevExpress.Data.Printing.Native;
	using DevExpress.Wpf.Core.Native;
	using DevExpress.Wpf.Printing.UI;
	using DevExpress.Wpf.Utils.Themes;
	using DevExpress.XtraPrinting;
	
	class PdfPasswordSecurityOptionsEditor: IDXTypeEditor {
		#region IDXTypeEditor Members
		public void Edit(object value, Window ownerWindow) {
			PdfPasswordSecurityOptions options = (PdfPasswordSecurityOptions)value;
			PdfPasswordSecurityOptionsView optionsView = new PdfPasswordSecurityOptionsView { Owner = ownerWindow };
			var themeManager = ThemeManager.GetManager(ownerWindow);
			// The owner's theme is copied only when the owner has a theme manager; otherwise the
			// dialog keeps its default style.
			if(themeManager != null) {
				ThemeManager.SetThemeName(optionsView, themeManager.ActualThemeName);
			}
			PdfPasswordSecurityOptionsPresenter presenter = new PdfPasswordSecurityOptionsPresenter(options, optionsView);
			presenter.Initialize();
			optionsView.ShowDialog();
		}
		#endregion
	}
}
