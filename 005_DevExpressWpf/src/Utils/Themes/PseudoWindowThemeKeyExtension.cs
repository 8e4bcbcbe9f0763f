/*
 * Declares a ThemeKeyExtensionBase subtype for PseudoWindowKeys that adds nothing beyond an empty
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Wpf.Core;
using DevExpress.Wpf.Core.FrameworkElements;
namespace DevExpress.Wpf.Utils.Themes {
	public class PseudoWindowThemeKeyExtension : ThemeKeyExtensionBase<PseudoWindowKeys> {
		public PseudoWindowThemeKeyExtension() {
		}
	}
}
