/*
 * Implements IWindow as an element placed in the adorner layer of another element, so a
 * window-like panel appears over that element's content instead of as a top-level window. Show and
 * ShowDialog look up the adorner layer, add the optional border adorner and the panel itself, and
 * hook the layer's MouseMove when moving is allowed; Close undoes these steps and raises Closed.
 * ShowDialog does not block; it returns the current DialogResult at once. Dragging uses the down,
 * startPoint and originalPoint fields: they are set on left button down, read by the MouseMove
 * handler, and cleared on mouse up or Close. Until a drag sets a position, the panel is centered
 * over the layer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Wpf.Core.Native;
using DevExpress.Wpf.Utils;
using DevExpress.Wpf.Utils.Themes;
namespace DevExpress.Wpf.Core.FrameworkElements {
	[SupportDXTheme]
	public class PseudoWindow : PositionedAdornerContainer, IWindow, ISupportDXThemes {
		#region static
		/// <summary>
		/// Key for the Closed handlers in the events list; one object is shared by all instances.
		/// </summary>
		static readonly object closed;
		public static readonly DependencyProperty ContentTemplateProperty;
		static PseudoWindow() {
			closed = new object();
			DefaultStyleKeyProperty.OverrideMetadata(typeof(PseudoWindow), new FrameworkPropertyMetadata(typeof(PseudoWindow)));
			// Sends ApplicationCommands.Close executed inside the panel to OnCloseWindowCommand,
			// so a control in the content can close the panel and pass a result.
			CommandManager.RegisterClassCommandBinding(typeof(PseudoWindow), new CommandBinding(ApplicationCommands.Close, OnCloseWindowCommand));
			ContentTemplateProperty =
				DependencyProperty.Register("ContentTemplate", typeof(ControlTemplate), typeof(PseudoWindow), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, OnContentTemplatePropertyChanged));
		}
		protected static void OnContentTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			((PseudoWindow)d).OnContentTemplateChanged(e);
		}
		#endregion
		#region Dialog Command 
		public static void OnCloseWindowCommand(object sender, ExecutedRoutedEventArgs e) {
			// A command parameter that is not a bool becomes null, and null is then stored as the
			// DialogResult.
			bool? result = e.Parameter as bool?;
			((PseudoWindow)sender).OnCloseWindowCommand(result);
		}
		/// <summary>
		/// The result is set before Close, so Closed handlers can already read DialogResult.
		/// </summary>
		protected virtual void OnCloseWindowCommand(bool? result) {
			IWindow window = this;
			window.DialogResult = result;
			window.Close();
		}
		#endregion
		#region fields
		EventHandlerList events = new EventHandlerList();
		AdornerLayer layer;
		AdornerBorder border;
		Point startPoint, originalPoint;
		bool down, shown, showBorder = true, allowMove, topMost;
		#endregion
		public PseudoWindow(UIElement adornedElement, UIElement content)
			: base(adornedElement, new ContentControl()) {
			Focusable = true;
			ContentControl.Content = content;
			// The border adorner is created once here and reused on every show.
			border = new AdornerBorder(AdornedElement);
		}
		protected ContentControl ContentControl {
			get { return Child as ContentControl; }
		}
		protected override Size MeasureOverride(Size constraint) {
			ContentControl.Measure(constraint);
			return ContentControl.DesiredSize;
		}
		protected override Size ArrangeOverride(Size finalSize) {
			// A position that was never set is treated as empty, and the panel is then arranged at
			// the center of the layer.
			return LayoutHelper.ArrangeElementWithSingleChild(this, finalSize, IsCurrentPositionEmpty ? CenterPosition : CurrentPosition);
		}
		protected virtual Point CenterPosition {
			get {
				double x = 0, y = 0;
				if(layer != null) {
					// Example: a layer of 800x600 and a panel of 200x100 give (300, 250). Before
					// the first show the layer is null, so the result is (0, 0).
					x = (layer.ActualWidth - ActualWidth) / 2;
					y = (layer.ActualHeight - ActualHeight) / 2;
				}
				return new Point(x, y);
			}
		}
		#region IWindow Members
		bool IWindow.IsVisible { get { return shown; } }
		/// <summary>
		/// The point is taken relative to the content. A point exactly on the left or top edge (0)
		/// counts as outside, while points on the right and bottom edges count as inside.
		/// </summary>
		bool IWindow.Contains(MouseEventArgs e) {
			Point pos = e.GetPosition(ContentControl);
			return pos.X > 0 && pos.Y > 0 && pos.X <= ContentControl.ActualWidth && pos.Y <= ContentControl.ActualHeight;
		}
		DevExpress.Wpf.Utils.Themes.ThemeManager IWindow.ThemeManager {
			get { return DevExpress.Wpf.Utils.Themes.ThemeManager.GetManager(this); }
			set {
				DevExpress.Wpf.Utils.Themes.ThemeManager.SetManager(this, value);
				if(value != null) {
					// Copies the theme name from the manager's element, so the panel uses the same
					// theme as that element.
					DevExpress.Wpf.Utils.Themes.ThemeManager.SetThemeName(this, DevExpress.Wpf.Utils.Themes.ThemeManager.GetThemeName(value.Element));
				}
			}
		}
		bool? IWindow.ShowDialog() {
			// The layer is looked up again on every call. If there is none, nothing is added, but
			// shown is still set.
			layer = AdornerLayer.GetAdornerLayer(AdornedElement);
			// The shown check keeps a second call from adding the border and panel twice or
			// hooking MouseMove twice.
			if(layer != null && !shown) {
				if(showBorder) {
					layer.Add(border);
				}
				layer.Add(this);
				if(allowMove) {
					layer.MouseMove += new MouseEventHandler(layer_MouseMove);
				}
			}
			shown = true;
			Focus();
			// Returns without waiting, so the value is whatever DialogResult holds now, usually
			// the result of an earlier close.
			return ((IWindow)this).DialogResult;
		}
		/// <summary>
		/// Same steps as ShowDialog, except that it does not take focus and returns nothing.
		/// </summary>
		void IWindow.Show() {
			layer = AdornerLayer.GetAdornerLayer((Visual)AdornedElement);
			if(layer != null && !shown) {
				if(showBorder) {
					layer.Add(border);
				}
				layer.Add(this);
				if(allowMove) {
					layer.MouseMove += new MouseEventHandler(layer_MouseMove);
				}
			}
			shown = true;
		}
		void layer_MouseMove(object sender, MouseEventArgs e) {
			if(down) {
				// Example: the press was at (10, 5) while the panel sat at (300, 250). A mouse
				// position of (30, 25) moves the panel to (320, 270).
				Point pos = e.GetPosition(this);
				CurrentPosition = new Point(
					pos.X - startPoint.X + originalPoint.X,
					pos.Y - startPoint.Y + originalPoint.Y);
				InvalidateVisual();
			}
		}
		void IWindow.Close() {
			// Closing a panel that is not shown does nothing, so Closed is raised at most once per
			// showing.
			if(!shown)
				return;
			if(layer != null) {
				// If moving was disabled, the handler was never added, and removing it has no
				// effect.
				layer.MouseMove -= new MouseEventHandler(layer_MouseMove);
				if(showBorder) {
					layer.Remove(border);
				}
				layer.Remove(this);
			}
			layer = null;
			shown = down = false;
			// Releases the mouse capture in case the panel is closed during a drag.
			ReleaseMouseCapture();
			RaiseClosedEvent();
		}
		void IWindow.Hide() {
			((IWindow)this).Close();
		}
		double IWindow.Width {
			get { return Width; }
			set { Width = value; }
		}
		double IWindow.Height {
			get { return Height; }
			set { Height = value; }
		}
		bool? IWindow.DialogResult { get; set; }
		/// <summary>
		/// Window-only settings that have no meaning for an adorner return fixed values and ignore
		/// assignments.
		/// </summary>
		object IWindow.Owner {
			get { return null; }
			set { }
		}
		string IWindow.Title {
			get { return string.Empty; }
			set { }
		}
		WindowStartupLocation IWindow.WindowStartupLocation {
			get { return WindowStartupLocation.CenterOwner; }
			set { }
		}
		bool IWindow.AllowMove {
			get { return allowMove; }
			set { allowMove = value; }
		}
		bool IWindow.Topmost {
			get { return topMost; }
			set { topMost = value; }
		}
		bool IWindow.ShowInTaskbar {
			get { return false; }
			set { }
		}
		WindowStyle IWindow.WindowsStyle {
			get { return WindowStyle.SingleBorderWindow; }
			set { }
		}
		bool IWindow.ShowBorder {
			get { return showBorder; }
			set { showBorder = value; }
		}
		/// <summary>
		/// Handlers are stored in the EventHandlerList under the shared closed key, and
		/// RaiseClosedEvent reads them back from there.
		/// </summary>
		event EventHandler IWindow.Closed {
			add { Events.AddHandler(closed, value); }
			remove { Events.RemoveHandler(closed, value); }
		}
		#endregion
		public ControlTemplate ContentTemplate {
			get { return (ControlTemplate)GetValue(ContentTemplateProperty); }
			set { SetValue(ContentTemplateProperty, value); }
		}
		protected virtual void OnContentTemplateChanged(DependencyPropertyChangedEventArgs e) {
			// The template is applied to the inner ContentControl, not to the panel itself.
			ContentControl.Template = ContentTemplate;
		}
		protected EventHandlerList Events { get { return events; } }
		void RaiseClosedEvent() {
			// The list returns the combined delegate for the key, or null when no handler was
			// added.
			EventHandler handler = Events[closed] as EventHandler;
			if(handler != null)
				handler(this, EventArgs.Empty);
		}
		/// <summary>
		/// A drag starts only when moving is allowed. The handler records the press point relative
		/// to the panel, fixes the start position, and captures the mouse so the release still
		/// reaches the panel after the pointer leaves it.
		/// </summary>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
			base.OnMouseLeftButtonDown(e);
			if(allowMove) {
				startPoint = e.GetPosition(this);
				if(IsCurrentPositionEmpty)
					CurrentPosition = CenterPosition;
				originalPoint = CurrentPosition;
				down = true;
				CaptureMouse();
				e.Handled = true;
			}
		}
		Point CurrentPosition { get; set; }
		/// <summary>
		/// A position of exactly (0, 0) counts as unset, and the panel is then arranged at the
		/// center.
		/// </summary>
		bool IsCurrentPositionEmpty { get { return CurrentPosition.X == 0 && CurrentPosition.Y == 0; } }
		protected override void OnMouseUp(MouseButtonEventArgs e) {
			base.OnMouseUp(e);
			if(down) {
				// Ends the drag and leaves CurrentPosition at the last position reached.
				ReleaseMouseCapture(); down = false;
				e.Handled = true;
			}
		}
		/// <summary>
		/// Lists one resource entry per named theme. Each entry points to a PseudoWindow folder
		/// under that theme, and each uses ThemedUserControl as its target type.
		/// </summary>
		ICollection<DevExpress.Wpf.Utils.Themes.ResourceContainer> ISupportDXThemes.GetThemeResources() {
			return new List<DevExpress.Wpf.Utils.Themes.ResourceContainer>() {
				new DevExpress.Wpf.Utils.Themes.ResourceContainer() { Name = "Azure", TargetType = typeof(ThemedUserControl), RelativePath = "Azure\\PseudoWindow" },
				new DevExpress.Wpf.Utils.Themes.ResourceContainer() { Name = "Office2007Blue", TargetType = typeof(ThemedUserControl), RelativePath = "Office2007Blue\\PseudoWindow" },
				new DevExpress.Wpf.Utils.Themes.ResourceContainer() { Name = "Office2007Black", TargetType = typeof(ThemedUserControl), RelativePath = "Office2007Black\\PseudoWindow" },
				new DevExpress.Wpf.Utils.Themes.ResourceContainer() { Name = "Office2007Silver", TargetType = typeof(ThemedUserControl), RelativePath = "Office2007Silver\\PseudoWindow" }
			};
		}
	}
}
