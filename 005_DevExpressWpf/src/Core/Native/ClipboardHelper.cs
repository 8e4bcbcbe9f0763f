/*
 * Two IClipboardHelper implementations: one reads and writes the system clipboard through the WPF
 * Clipboard class, and the other reads text by running the Paste command against a hidden TextBox.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Wpf.Core.Native {
	public class ClipboardHelper : IClipboardHelper {
		public string GetText() {
			return Clipboard.GetText();
		}
		public bool ContainsText() {
			return Clipboard.ContainsText();
		}
		public void SetDataFromClipboardDataProvider(IClipboardDataProvider сlipboardDataProvider) {
			DataObject data = new DataObject();
			// Text goes under the String format, and a non-null provider object is added under its
			// own type's format, so one DataObject carries both.
			data.SetData(typeof(String), сlipboardDataProvider.GetTextFromClipboard());
			object objectData = сlipboardDataProvider.GetObjectFromClipboard();
			if(objectData != null)
				data.SetData(objectData);
			Clipboard.SetDataObject(data);
		}
	}
	public class XBAPClipboardHelper : IClipboardHelper {
		TextBox textBox = null;
		/// <summary>
		/// The TextBox is created on first use and reused by every later read.
		/// </summary>
		TextBox TextBox { get { return textBox = textBox == null ? new TextBox() : textBox; } }
		public string GetText() {
			// Clearing the text first makes an empty clipboard, or a paste that does nothing,
			// return an empty string instead of the previous result.
			TextBox.Text = string.Empty;
			System.Windows.Input.ApplicationCommands.Paste.Execute(null, TextBox);
			return TextBox.Text;
		}
		public bool ContainsText() {
			return !string.IsNullOrEmpty(GetText());
		}
		public void SetDataFromClipboardDataProvider(IClipboardDataProvider сlipboardDataProvider) { }
	}
}
