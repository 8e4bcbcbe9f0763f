/*
 * Clipboard access point that reads text, checks for text, and writes content taken from an
 * IClipboardDataProvider.
 */
using System.Windows;
namespace DevExpress.Wpf.Core.Native {
	public interface IClipboardHelper {
		string GetText();
		bool ContainsText();
		void SetDataFromClipboardDataProvider(IClipboardDataProvider сlipboardDataProvider);
	}
}
