/*
 * A do-nothing IWindow. Show, Hide and Close have no effect, ShowDialog returns null, IsVisible
 * and Contains report false, and handlers added to Closed are not stored, so it is never raised.
 * Size, title, owner and the other plain properties are auto-properties that keep whatever is
 * assigned. One lazily created instance is shared through Instance.
 */
using System;
using System.Linq;
using System.Windows;
using DevExpress.Wpf.Core.FrameworkElements;
using DevExpress.Wpf.Utils.Themes;

namespace DevExpress.Wpf.Core.FrameworkElements {
	sealed class NullWindow : IWindow {
		static NullWindow instance;
		public static NullWindow Instance {
			get {
				if(instance == null)
					instance = new NullWindow();
				return instance;
			}
		}
		NullWindow() {
		}
		#region IWindow Members
		bool? IWindow.ShowDialog() {
			return null;
		}
		void IWindow.Show() {
		}
		void IWindow.Close() {
		}
		void IWindow.Hide() {
		}
		bool IWindow.Contains(System.Windows.Input.MouseEventArgs e) {
			return false;
		}
		bool IWindow.IsVisible {
			get { return false; }
		}
		bool IWindow.ShowBorder {
			// ShowBorder always reads true, and assignments are discarded.
			get { return true; }
			set { }
		}
		ThemeManager IWindow.ThemeManager {
			get {
				return null;
			}
			set {
			}
		}
		double IWindow.Width { get; set; }
		double IWindow.Height { get; set; }
		bool? IWindow.DialogResult { get; set; }
		object IWindow.Owner { get; set; }
		string IWindow.Title { get; set; }
		WindowStartupLocation IWindow.WindowStartupLocation { get; set; }
		bool IWindow.Topmost { get; set; }
		bool IWindow.AllowMove { get; set; }
		bool IWindow.ShowInTaskbar { get; set; }
		WindowStyle IWindow.WindowsStyle { get; set; }
		event System.EventHandler IWindow.Closed {
			add { }
			remove { }
		}
		#endregion
	}
}
