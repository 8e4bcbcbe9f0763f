/*
 * Per-item callback for typed enumeration, plus the two directions a traversal can run.
 */
using DevExpress.Wpf.Core;
namespace DevExpress.Wpf.Core.Native {
	public delegate void EnumerateDelegate<OfType>(OfType item);
	public enum EnumeratorDirection { Forward, Backward }
}
