/*
 * A theme key extension specialised on PrintPreviewThemeKey that adds no members of its own.
 */
using DevExpress.Wpf.Core;
using DevExpress.Wpf.Utils.Themes;
namespace DevExpress.Wpf.Printing {
	public class PrintPreviewThemeKeyExtension : ThemeKeyExtensionBase<PrintPreviewThemeKey> {
	}
}
