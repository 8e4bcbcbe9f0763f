/*
 * Adapts a WPF Window to IWindow. The constructor builds a non-resizable Window that sizes itself
 * to the given content and centers on its owner, and each interface member forwards to that
 * window. The members are implemented explicitly, so they are reachable only through an IWindow
 * reference, and the protected field lets subclasses reach the window directly.
 */
namespace DevExpress.Wpf.Core.FrameworkElements {
	using System;
	using System.Windows;
	using System.Windows.Input;
	using DevExpress.Wpf.Utils.Themes;

	public class WindowAdapter : IWindow {
		protected Window window;
		public WindowAdapter(object content) {
			window = new Window {
				Content = content,
				SizeToContent = SizeToContent.WidthAndHeight,
				ResizeMode = ResizeMode.NoResize,
				WindowStartupLocation = WindowStartupLocation.CenterOwner
			};
		}
		bool? IWindow.ShowDialog() {
			return window.ShowDialog();
		}
		void IWindow.Show() {
			window.Show();
		}
		void IWindow.Close() {
			window.Close();
		}
		void IWindow.Hide() {
			window.Hide();
		}
		ThemeManager IWindow.ThemeManager {
			get { return ThemeManager.GetManager(window); }
			set {
				// Stores the manager on the window, then copies onto the window the theme name
				// read from the manager's Element. A null manager is stored, but no theme name is
				// set.
				ThemeManager.SetManager(window, value);
				if (value != null)
					ThemeManager.SetThemeName(window, ThemeManager.GetThemeName(value.Element));
			}
		}
		double IWindow.Width {
			get { return window.Width; }
			set { window.Width = value; }
		}
		double IWindow.Height {
			get { return window.Height; }
			set { window.Height = value; }
		}
		bool? IWindow.DialogResult {
			get { return window.DialogResult; }
			set { window.DialogResult = value; }
		}
		object IWindow.Owner {
			get { return window.Owner; }
			// The cast throws InvalidCastException for a non-Window value, while null passes
			// through and clears the owner.
			set { window.Owner = (Window)value; }
		}
		string IWindow.Title {
			get { return window.Title; }
			set { window.Title = value; }
		}
		WindowStartupLocation IWindow.WindowStartupLocation {
			get { return window.WindowStartupLocation; }
			set { window.WindowStartupLocation = value; }
		}
		WindowStyle IWindow.WindowsStyle {
			get { return window.WindowStyle; }
			set { window.WindowStyle = value; }
		}
		bool IWindow.Topmost {
			get { return window.Topmost; }
			set { window.Topmost = value; }
		}
		bool IWindow.AllowMove {
			// Reports true and ignores writes, since the underlying window is not asked.
			get { return true; }
			set { }
		}
		bool IWindow.ShowInTaskbar {
			get {
				return window.ShowInTaskbar;
			}
			set {
				window.ShowInTaskbar = value;
			}
		}
		event EventHandler IWindow.Closed {
			add { window.Closed += value; }
			remove { window.Closed -= value; }
		}
		bool IWindow.IsVisible { get { return window.IsVisible; } }
		bool IWindow.Contains(MouseEventArgs e) {
			// The position is relative to the window, so a point is inside when it lies between 0
			// and ActualWidth/ActualHeight inclusive. For example, (-1, 10) is outside.
			Point p2 = e.GetPosition(window);
			return p2.X >= 0 && p2.Y >= 0 && p2.X <= window.ActualWidth && p2.Y <= window.ActualHeight;
		}
		bool IWindow.ShowBorder {
			get { return true; }
			set { }
		}
	}
}
