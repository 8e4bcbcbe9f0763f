/*
 * Source of clipboard content as text or as an object, consumed by
 * IClipboardHelper.SetDataFromClipboardDataProvider.
 */
namespace DevExpress.Wpf.Core.Native {
	public interface IClipboardDataProvider {
		string GetTextFromClipboard();
		object GetObjectFromClipboard();
	}
}
