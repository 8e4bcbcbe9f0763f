/*
 * Overrides Kind so the inherited license provider reports ProductKind.VeltaRaWPF.
 */
using DevExpress.Utils.About;
using DevExpress.Wpf.Core;

namespace DevExpress.Wpf.Utils.About {
	public class DX_WPF_LicenseProvider : DXLicenseProvider {
		protected override ProductKind Kind { get { return ProductKind.VeltaRaWPF; } }
	}
}
