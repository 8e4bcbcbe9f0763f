/*
 * Shows printing-system messages with the WPF MessageBox and takes their caption from the
 * print-preview localizer.
 */
namespace DevExpress.Wpf.Printing.Native {
	using System.Windows;
	using DevExpress.XtraPrinting.Native;
	
	class PSMessageBox: PSMessageBoxBase {
		#region implemented abstract members of PSMessageBoxBase
		public override System.Windows.Forms.DialogResult Show(string text, string caption, PSMessageBoxButtons buttons, System.Windows.Forms.MessageBoxIcon icon, System.Windows.Forms.DialogResult result) {
			// The casts rely on the WinForms and WPF enums sharing numeric values, and the result
			// argument is not used.
			return (System.Windows.Forms.DialogResult)MessageBox.Show(text, caption, (MessageBoxButton)buttons, (MessageBoxImage)icon);
		}
		public override string GetCaption() {
			return PrintPreviewLocalizer.GetString(PrintPreviewStringId.MsgCaption);
		}
		#endregion
	}
}
