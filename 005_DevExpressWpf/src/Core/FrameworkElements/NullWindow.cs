/*
 * Implements IWindow as a window that does nothing. Each getter returns a constant (zero sizes,
 * null, false, an empty title, CenterScreen, SingleBorderWindow, and true for ShowBorder), and
 * each setter discards its value. Show, Hide and Close do nothing, ShowDialog returns null, and
 * Contains returns false. One lazily created instance is shared through Instance.
 */
namespace DevExpress.Wpf.Core.FrameworkElements {
	using System;
	using System.Windows;
	using System.Windows.Input;

	public class NullWindow : IWindow {
		static NullWindow instance;
		/// <summary>
		/// Protected, so outside code has to go through Instance while subclasses can still
		/// construct.
		/// </summary>
		protected NullWindow() {
		}
		public static NullWindow Instance {
			get {
				// Built on the first read; later reads return the same object.
				if (instance == null)
					instance = new NullWindow();
				return instance;
			}
		}		
		bool? IWindow.ShowDialog() {
			return null;
		}
		void IWindow.Close() {
		}
		public double Width {
			get { return 0; }
			set { }
		}
		public double Height {
			get { return 0; }
			set { }
		}
		public bool? DialogResult {
			get { return null; }
			set { }
		}
		public ResourceDictionary Resources {
			get { return null; }
			set { }
		}
		public object Owner {
			get { return null; }
			set { }
		}
		public bool ShowInTaskbar {
			get { return false; }
			set { }
		}
		public WindowStyle WindowsStyle {
			get { return WindowStyle.SingleBorderWindow; }
			set { }
		}
		public string Title {
			get { return string.Empty; }
			set { }
		}
		public WindowStartupLocation WindowStartupLocation {
			get { return WindowStartupLocation.CenterScreen; }
			set { }
		}
		public bool Topmost {
			get { return false; }
			set { }
		}
		public bool AllowMove {
			get { return false; }
			set { }
		}
		/// <summary>
		/// Handlers added to Closed or WindowClosed are discarded and never run.
		/// </summary>
		public event EventHandler Closed {
			add { }
			remove {}
		}
		public Utils.Themes.ThemeManager ThemeManager {
			get { return null; }
			set { }
		}
		public bool IsVisible { get { return false; } }
		public bool Contains(MouseEventArgs e) {
			return false;
		}
		public void Show() {
		}
		public void Hide() {
		}
		public event EventHandler WindowClosed {
			add { }
			remove { }
		}
		public bool ShowBorder {
			get { return true; }
			set { }
		}
	}
}
