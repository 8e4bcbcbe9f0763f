/*
 * Chooses between a real window and an in-page PseudoWindow once, at construction. The
 * PseudoWindow is used when the application is hosted in a browser or ForceXBAPMode(true) was
 * called first; otherwise a WindowAdapter wraps the content. The IWindow members are then
 * forwarded to the chosen window, except ShowInTaskbar and WindowsStyle, which have fixed values
 * here. If the chosen window is a DependencyObject, it receives this selector in a read-only
 * inherited attached property, so its descendants can find the selector through GetWindowSelector.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
namespace DevExpress.Wpf.Core.FrameworkElements {
	public class WindowSelector : DependencyObject, IWindow {
		static readonly DependencyPropertyKey WindowSelectorPropertyKey;
		public static readonly DependencyProperty WindowSelectorProperty;
		static WindowSelector() {
			WindowSelectorPropertyKey = DependencyProperty.RegisterAttachedReadOnly("WindowSelector", typeof(WindowSelector), typeof(WindowSelector), new FrameworkPropertyMetadata((WindowSelector)null, FrameworkPropertyMetadataOptions.Inherits));
			WindowSelectorProperty = WindowSelectorPropertyKey.DependencyProperty;
		}
		public static WindowSelector GetWindowSelector(DependencyObject d) {
			return (WindowSelector)d.GetValue(WindowSelectorProperty);
		}
		protected internal static void SetWindowSelector(DependencyObject d, WindowSelector value) {
			d.SetValue(WindowSelectorPropertyKey, value);
		}
		/// <summary>
		/// This setting is static, so forcing the mode affects every selector created afterwards
		/// but none already built.
		/// </summary>
		static bool InXBAPMode { get; set; }
		public static void ForceXBAPMode(bool value) {
			InXBAPMode = value;
		}
		IWindow window;
		public IWindow Window {
			get {
				// When no window is set, the do-nothing NullWindow is returned, so the forwarding
				// members never dereference null.
				if(window == null) return NullWindow.Instance;
				return window;
			}
			set {
				window = value;
			}
		}
		FrameworkElement uiElement;
		public WindowSelector(UIElement content, FrameworkElement element)
			: this(content, BrowserInteropHelper.IsBrowserHosted || InXBAPMode, element) {
		}
		public WindowSelector(UIElement content, bool isXbap, FrameworkElement element) {
			this.uiElement = element;
			if(!isXbap)
				Window = CreateWindowAdapter(content);
			else
				Window = CreatePseudoWindow(content);
			// Only windows that are DependencyObjects, such as PseudoWindow, can carry the
			// attached property.
			DependencyObject dObject = Window as DependencyObject;
			if(dObject != null)
				SetWindowSelector(dObject, this);
		}
		IWindow CreatePseudoWindow(UIElement content) {
			return new PseudoWindow(this.uiElement, content);
		}
		IWindow CreateWindowAdapter(object content) {
			return new WindowAdapter(content);
		}
		bool? IWindow.ShowDialog() {
			return Window.ShowDialog();
		}
		void IWindow.Show() {
			Window.Show();
		}
		void IWindow.Close() {
			Window.Close();
		}
		void IWindow.Hide() {
			Window.Hide();
		}
		bool IWindow.Contains(MouseEventArgs e) {
			return Window.Contains(e);
		}
		bool IWindow.IsVisible {
			get { return Window.IsVisible; }
		}
		bool IWindow.ShowBorder {
			get { return Window.ShowBorder; }
			set { Window.ShowBorder = value; }
		}
		DevExpress.Wpf.Utils.Themes.ThemeManager IWindow.ThemeManager {
			get { return Window.ThemeManager; }
			set { Window.ThemeManager = value; }
		}
		double IWindow.Width {
			get { return Window.Width; }
			set { Window.Width = value; }
		}
		double IWindow.Height {
			get { return Window.Height; }
			set { Window.Height = value; }
		}
		bool? IWindow.DialogResult {
			get { return Window.DialogResult; }
			set { Window.DialogResult = value; }
		}
		object IWindow.Owner {
			get { return Window.Owner; }
			set { Window.Owner = value; }
		}
		string IWindow.Title {
			get { return Window.Title; }
			set { Window.Title = value; }
		}
		WindowStartupLocation IWindow.WindowStartupLocation {
			get { return Window.WindowStartupLocation; }
			set { Window.WindowStartupLocation = value; }
		}
		bool IWindow.Topmost {
			get { return Window.Topmost; }
			set { Window.Topmost = value; }
		}
		bool IWindow.AllowMove {
			get { return Window.AllowMove; }
			set { Window.AllowMove = value; }
		}
		bool IWindow.ShowInTaskbar {
			get { return false; }
			set { }
		}
		WindowStyle IWindow.WindowsStyle {
			get { return WindowStyle.SingleBorderWindow; }
			set { }
		}
		event EventHandler IWindow.Closed {
			// Handlers attach to the window that is current when they subscribe. If Window is
			// replaced later, those handlers stay on the old window.
			add { Window.Closed += value; }
			remove { Window.Closed -= value; }
		}
	}
}
