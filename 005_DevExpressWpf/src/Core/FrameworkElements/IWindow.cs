/*
 * Abstracts a window so callers can size, title, position, show modally or modelessly, hide, close
 * and theme it, and hit-test mouse events, without depending on a concrete window class.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DevExpress.Wpf.Utils.Themes;
namespace DevExpress.Wpf.Core.FrameworkElements {
	public interface IWindow {
		double Width { get; set; }
		double Height { get; set; }
		bool? DialogResult { get; set; }
		bool? ShowDialog();
		string Title { get; set; }
		/// <summary>
		/// Owner is typed as object, so each implementation decides which owner types it accepts.
		/// </summary>
		object Owner { get; set; }
		bool Topmost { get; set; }
		bool AllowMove { get; set; }
		bool ShowInTaskbar { get; set; }
		WindowStyle WindowsStyle { get; set; }
		void Show();
		WindowStartupLocation WindowStartupLocation { get; set; }
		void Close();
		void Hide();
		event EventHandler Closed;
		bool IsVisible { get; }
		bool Contains(MouseEventArgs e);
		bool ShowBorder { get; set; }
		ThemeManager ThemeManager {get;set;}
	}
}
