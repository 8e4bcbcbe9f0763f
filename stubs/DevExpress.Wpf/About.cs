// Stand-in for the licence notice of the DevExpress WPF core that 005 calls; not the real library.
using System.Diagnostics;

namespace DevExpress.Wpf {
	public static class About {
		/// <summary>
		/// The stand-in holds no licence, so the check always fails; the nag screen itself is not
		/// rebuilt and the notice goes to the trace on every call.
		/// </summary>
		public static void CheckLicenseShowNagScreen() {
			Trace.TraceWarning("DevExpress WPF: no licence found (stand-in).");
		}
	}
}
