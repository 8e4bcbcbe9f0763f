/*
 * Draws a circular colour wheel as a bitmap, with two ellipse borders around it, and puts a
 * presenter on top that shows one marker per colour in Items. Hue maps to the angle around the
 * centre. The distance from the centre over Radius is either saturation or brightness, depending
 * on EditMode. The index setters, SelectedColor changes and collection changes all go through
 * StartLazyUpdate, which rebuilds the presenter items and redraws once on a short dispatcher
 * timer. ArrangeOverride computes Center and Radius and rebuilds the children whose arrangement is
 * invalid, while drag events from the presenter feed back into SelectedIndex and SelectedColor.
 */
namespace DevExpress.Wpf.Core.ThemeWheel
{
	using System;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;
	using System.Windows.Shapes;
	using System.Windows.Threading;

	using Hsb = DevExpress.Wpf.Core.ColorSystems.Hsb;

	[ToolboxItem(false)]
	public class ColorWheelControl : Canvas {
		/// <summary>
		/// Chooses which HSB component the radial distance stands for; ColorAtPosition takes the
		/// other components from its source colour.
		/// </summary>
		public enum EditModes {
			HueAndSaturation,
			HueAndBrightness
		}

		/// <summary>
		/// Border thicknesses; ArrangeOverride subtracts the outer one from the radius so the outer
		/// ring still fits inside the arranged size.
		/// </summary>
		const int innerBorderSize = 2;
		const int outerBorderSize = 2;

		public static readonly DependencyProperty SelectedColorProperty;

		public static readonly DependencyProperty ThumbFillProperty;
		/// <summary>
		/// Each thumb property is read-only and attached, so only code holding the internal key,
		/// such as the private static setters below, can change it.
		/// </summary>
		internal static readonly DependencyPropertyKey ThumbFillPropertyKey;

		public static readonly DependencyProperty ThumbIsBaseProperty;
		internal static readonly DependencyPropertyKey ThumbIsBasePropertyKey;

		public static readonly DependencyProperty ThumbIsSelectedProperty;
		internal static readonly DependencyPropertyKey ThumbIsSelectedPropertyKey;

		public static readonly DependencyProperty ThumbIsHighlightedProperty;
		internal static readonly DependencyPropertyKey ThumbIsHighlightedPropertyKey;
		
		/// <summary>
		/// Exposed as Items; any change in it triggers a lazy update through
		/// OnItemsCollectionChanged.
		/// </summary>
		private ObservableCollection<Color> itemsCore = new ObservableCollection<Color>();
		Image backgroundImage = new Image();
		Ellipse outerBorder = new Ellipse();
		Ellipse innerBorder = new Ellipse();
		ColorWheelPresenter colorWheelPresenter = new ColorWheelPresenter();

		EditModes editModeCore;
		/// <summary>
		/// The three index fields use -1 for none and are checked with IsIndexInvalid before use,
		/// because Items can shrink after an index was set.
		/// </summary>
		int selectedIndexCore = -1;
		int baseIndexCore = -1;
		int highlightedIndexCore = -1;
		/// <summary>
		/// Grows with every z-order assignment and goes back to 0 only when the presenter array is
		/// reallocated.
		/// </summary>
		int maxZIndex = 0;
		/// <summary>
		/// Created on the first StartLazyUpdate call and reused after that.
		/// </summary>
		DispatcherTimer lazyUpdateTimer = null;

		static ColorWheelControl() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorWheelControl),
				new FrameworkPropertyMetadata(typeof(ColorWheelControl)));
			SelectedColorProperty =
				DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorWheelControl),
				  new UIPropertyMetadata(Colors.Black, OnSelectedColorPropertyChanged));
			ThumbFillPropertyKey =
				DependencyProperty.RegisterAttachedReadOnly("ThumbFill", typeof(SolidColorBrush), typeof(ColorWheelControl), 
				  new UIPropertyMetadata(new SolidColorBrush(Colors.Transparent))); 
			ThumbFillProperty = ThumbFillPropertyKey.DependencyProperty; 
			ThumbIsBasePropertyKey = 
				DependencyProperty.RegisterAttachedReadOnly("ThumbIsBase", typeof(bool), typeof(ColorWheelControl), 
				  new UIPropertyMetadata(false)); 
			ThumbIsBaseProperty = ThumbIsBasePropertyKey.DependencyProperty;
			ThumbIsSelectedPropertyKey =
				DependencyProperty.RegisterAttachedReadOnly("ThumbIsSelected", typeof(bool), typeof(ColorWheelControl),
				  new UIPropertyMetadata(false));
			ThumbIsSelectedProperty = ThumbIsSelectedPropertyKey.DependencyProperty;
			ThumbIsHighlightedPropertyKey =
				DependencyProperty.RegisterAttachedReadOnly("ThumbIsHighlighted", typeof(bool), typeof(ColorWheelControl),
				  new UIPropertyMetadata(false));
			ThumbIsHighlightedProperty = ThumbIsHighlightedPropertyKey.DependencyProperty;
		}

		public static bool GetThumbIsSelected(DependencyObject obj) {
			return (bool)obj.GetValue(ThumbIsSelectedProperty);
		}

		static void SetThumbIsSelected(DependencyObject obj, bool value) {
			obj.SetValue(ThumbIsSelectedPropertyKey, value);
		}

		public static bool GetThumbIsBase(DependencyObject obj) {
			return (bool)obj.GetValue(ThumbIsBaseProperty);
		}

		static void SetThumbIsBase(DependencyObject obj, bool value) {
			obj.SetValue(ThumbIsBasePropertyKey, value);
		}

		public static SolidColorBrush GetThumbFill(DependencyObject obj) {
			return (SolidColorBrush)obj.GetValue(ThumbFillProperty);
		}

		static void SetThumbFill(DependencyObject obj, SolidColorBrush value) {
			obj.SetValue(ThumbFillPropertyKey, value);
		}

		public static bool GetThumbIsHighlighted(DependencyObject obj) {
			return (bool)obj.GetValue(ThumbIsHighlightedProperty);
		}

		static void SetThumbIsHighlighted(DependencyObject obj, bool value) {
			obj.SetValue(ThumbIsHighlightedPropertyKey, value);
		}

		public Color SelectedColor {
			get { return (Color)GetValue(SelectedColorProperty); }
			set { SetValue(SelectedColorProperty, value); }
		}

		/// <summary>
		/// Falls back to Transparent when the new value is null and forwards the colour to the
		/// instance handler.
		/// </summary>
		static void OnSelectedColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var owner = d as ColorWheelControl;			
			var newValue = Colors.Transparent;
			if (e.NewValue != null) {
				newValue = (Color)e.NewValue;
			}
			owner.OnSelectedColorChanged(newValue);
		}
		/// <summary>
		/// Set only around the SelectedIndex setter's write to SelectedColor, so that selecting an
		/// item raises SelectedIndexChanged without also raising SelectedColorDragged.
		/// </summary>
		bool SuppressSelectedColorChangedEvent { get; set; }

		public ObservableCollection<Color> Items {
			get { return itemsCore; }
		}

		public Point Center {
			get;
			private set;
		}

		public double Radius {
			get;
			private set;
		}

		public int SelectedIndex {
			get { return selectedIndexCore; }
			// Out-of-range values other than -1 are ignored silently. For a valid index, the
			// item's colour is copied into SelectedColor, which goes back through
			// OnSelectedColorChanged and writes the same colour into Items. SelectedColorChange is
			// raised even for -1 or an unchanged index.
			set {
				if ((IsIndexInvalid(value) )
					&& value != -1) { return; }
				selectedIndexCore = value;
				if (!IsIndexInvalid(selectedIndexCore)) {
					SuppressSelectedColorChangedEvent = true;
					SelectedColor = itemsCore[selectedIndexCore];
					SuppressSelectedColorChangedEvent = false;
				}
				if (SelectedColorChange != null) {
					SelectedColorChange(this, SelectedColorChangeReason.SelectedIndexChanged);
				}
				StartLazyUpdate();
			}
		}

		public int BaseIndex {
			get { return baseIndexCore; }
			set {
				if (IsIndexInvalid(value) && value != -1) { return; }
				baseIndexCore = value;
				StartLazyUpdate();
			}
		}

		public int HighlightedIndex {
			get { return highlightedIndexCore; }
			set {
				if (IsIndexInvalid(value) && value != -1) { return; }
				highlightedIndexCore = value;
				StartLazyUpdate();
			}
		}

		/// <summary>
		/// Rebuilds the background at once instead of lazily, and passes the mode to the presenter
		/// so it can place markers to match.
		/// </summary>
		public EditModes EditMode {
			get { return editModeCore; }
			set {
				editModeCore = value;
				colorWheelPresenter.EditMode = value;
				UpdateBackgroundImage();
				colorWheelPresenter.InvalidateVisual();
			}
		}

		public delegate void SelectedColorChangeEventHandler(ColorWheelControl c, SelectedColorChangeReason reason);

		public enum SelectedColorChangeReason {
			SelectedIndexChanged,
			SelectedColorDragged
		}

		/// <summary>
		/// Public delegate fields rather than events, so callers may assign them as well as add
		/// handlers.
		/// </summary>
		public SelectedColorChangeEventHandler SelectedColorChange;

		public delegate void HotItemChangedEventHandler(ColorWheelControl c, int hotItemIndex, int prevHotItemIndex);

		public HotItemChangedEventHandler HotItemChanged;

		public delegate void ItemMouseRightButtonDownEventHandler(ColorWheelControl c, int itemIndex, MouseButtonEventArgs e);

		public ItemMouseRightButtonDownEventHandler ItemMouseRightButtonDown;

		public delegate void ItemMouseDoubleClickEventHandler(ColorWheelControl c, int itemIndex, MouseButtonEventArgs e);

		public ItemMouseDoubleClickEventHandler ItemMouseDoubleClick;

		public delegate void EndDragEventHandler(ColorWheelControl c);

		public EndDragEventHandler EndDrag;

		/// <summary>
		/// The order of the children sets the drawing order: the bitmap at the bottom, then the
		/// inner border, the outer border and the presenter on top.
		/// </summary>
		public ColorWheelControl() {
			SuppressSelectedColorChangedEvent = false;
			itemsCore.CollectionChanged += OnItemsCollectionChanged;
			Radius = 0;
			Center = new Point();
			Children.Add(backgroundImage);
			Children.Add(innerBorder);
			Children.Add(outerBorder);
			Children.Add(colorWheelPresenter);
			SubscribeColorWheelPresenterEvents();
			UpdateColorWheelPresenterItems();
		}

		/// <summary>
		/// Writes the colour into the selected item, so a drag updates Items. Any outside
		/// assignment of SelectedColor is also reported as SelectedColorDragged unless the
		/// SelectedIndex setter suppresses it.
		/// </summary>
		void OnSelectedColorChanged(Color color) {
			if (!IsIndexInvalid(selectedIndexCore)) {
				Items[selectedIndexCore] = color;
			}
			if (SelectedColorChange != null && !SuppressSelectedColorChangedEvent) {
				SelectedColorChange(this, SelectedColorChangeReason.SelectedColorDragged);
			}
			StartLazyUpdate();
		}

		/// <summary>
		/// Calls made before the timer fires collapse into one update, because OnLazyUpdate stops
		/// the timer after it runs.
		/// </summary>
		void StartLazyUpdate() {
			if (lazyUpdateTimer == null) {
				lazyUpdateTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(10.0),
					DispatcherPriority.Normal, OnLazyUpdate, Dispatcher);
			}
			lazyUpdateTimer.Start();
		}

		void OnLazyUpdate(object sender, EventArgs args) {
			UpdateColorWheelPresenterItems();
			colorWheelPresenter.InvalidateVisual();
			lazyUpdateTimer.Stop();
		}

		/// <summary>
		/// Reallocates the array only when the item count changes, which also resets the z-order.
		/// Otherwise each slot gets a new item object that keeps its old ZIndex. Afterwards the
		/// base, highlighted and selected items are raised in that order, so the selected one ends
		/// on top. Example: three new items get ZIndex 1, 2 and 3; with base 0 and selected 2, the
		/// base item gets 4 and the selected item gets 5.
		/// </summary>
		void UpdateColorWheelPresenterItems() {
			if (colorWheelPresenter.Items == null || colorWheelPresenter.Items.Count() != Items.Count) {
				maxZIndex = 0;
				colorWheelPresenter.Items = new ColorWheelPresenterDefaultItem[Items.Count];
			}
			for (int i = 0; i < colorWheelPresenter.Items.Count(); i++) {
				ColorWheelPresenterDefaultItem item;
				if (i == baseIndexCore) {
					item = new ColorWheelPresenterBasedItem();
				} else {
					item = new ColorWheelPresenterDefaultItem();
				}
				item.Index = i;
				if (colorWheelPresenter.Items[i] == null) {
					item.ZIndex = maxZIndex = maxZIndex + 1;
				} else{
					item.ZIndex = colorWheelPresenter.Items[i].ZIndex;
				}
				item.Color = Items[i];
				item.Selected = (i == selectedIndexCore);
				item.Highlighted = (i == highlightedIndexCore);
				colorWheelPresenter.Items[i] = item;
			}
			if (!IsIndexInvalid(baseIndexCore)) {
				colorWheelPresenter.Items[baseIndexCore].ZIndex = maxZIndex = maxZIndex + 1;
			}
			if (!IsIndexInvalid(highlightedIndexCore)) {
				colorWheelPresenter.Items[highlightedIndexCore].ZIndex = maxZIndex = maxZIndex + 1;
			}
			if (!IsIndexInvalid(selectedIndexCore)) {
				colorWheelPresenter.Items[selectedIndexCore].ZIndex = maxZIndex = maxZIndex + 1;
			}
		}

		/// <summary>
		/// Does the reverse of ColorAtPosition. Hue h becomes the angle 2πh counterclockwise from
		/// the positive X axis, with Y subtracted because screen Y grows downward. The radius is S
		/// or B times Radius. Example: Center (50,50), Radius 50, hue 0.25 and S 1 give the point
		/// (50,0), the top of the wheel.
		/// </summary>
		Point GetColorPosition(Color colorValue) {
			Hsb.Color hsbColor = Hsb.Color.FromRgbColor(colorValue);
			if (hsbColor.ScB == 0f) {
				hsbColor.ScB = 0.00001f;
			}
			if (hsbColor.ScS == 0f) {
				hsbColor.ScS = 0.00001f;
			}
			if (hsbColor.ScH == 0f) {
				hsbColor.ScH = 0.00001f;
			}
			Point point = new Point();
			double brightness = 0.0;
			switch (EditMode) {
				case EditModes.HueAndBrightness:
					brightness = hsbColor.ScB;
					break;
				case EditModes.HueAndSaturation:
					brightness = hsbColor.ScS;
					break;
			}
			point.X = Center.X + brightness * Math.Cos(2.0 * hsbColor.ScH * Math.PI) * Radius;
			point.Y = Center.Y - brightness * Math.Sin(2.0 * hsbColor.ScH * Math.PI) * Radius;
			return point;
		}

		/// <summary>
		/// The size is 2*Radius truncated to whole pixels. When it is zero the method returns and
		/// the earlier image stays. Pixels outside the circle are transparent, and the rest come
		/// from ColorAtPosition with a fixed source colour. That colour supplies whichever of
		/// saturation or brightness the distance does not set.
		/// </summary>
		private void UpdateBackgroundImage() {
			int width = (int)(Radius * 2.0);
			int height = width;
			if (width == 0 || height == 0) {
				return;
			}
			WriteableBitmap bitmap = new WriteableBitmap(height, width, 96, 96, PixelFormats.Bgra32, null);
			UInt32[] pixel = new UInt32[height * width];
			Color color;
			Point point = new Point();
			for (int y = 0; y < height; y++) {
				for (int x = 0; x < width; x++) {
					// The outer loop variable is the column: it drives X here and the column
					// offset in the pixel index, which works only because the bitmap is square.
					point.X = Center.X - Radius + y;
					point.Y = Center.Y - Radius + x;
					if (IsPositionValid(point)) {
						color = ColorAtPosition(point, Color.FromRgb(0, 0, 254));
					} else {
						color = Colors.Transparent;
					}
					// Packs A, R, G and B from high byte to low, which in little-endian memory
					// gives the byte order B, G, R, A that Bgra32 expects.
					pixel[height * x + y] = (((UInt32)color.A) << 24) + (((UInt32)color.R) << 16) + (((UInt32)color.G) << 8) + color.B;
				}
			}
			bitmap.WritePixels(new Int32Rect(0, 0, height, width), pixel, bitmap.BackBufferStride, 0);
			backgroundImage.BeginInit();
			backgroundImage.Source = bitmap;
			backgroundImage.EndInit();
			// Measures and arranges the image here directly, at the wheel's top-left corner Center
			// minus Radius.
			backgroundImage.Measure(new Size(height, width));
			backgroundImage.Arrange(new Rect(Center.X - Radius, Center.Y - Radius, height, width));
		}

		/// <summary>
		/// Inclusive circle test that compares squared distances, so no square root is needed.
		/// </summary>
		public bool IsPositionValid(Point pos) {
			return (pos.X - Center.X) * (pos.X - Center.X) + (pos.Y - Center.Y) * (pos.Y - Center.Y) <= Radius * Radius;
		}

		/// <summary>
		/// AngleBetween returns signed degrees, so adding 180 and dividing by 360 gives a hue from
		/// 0 to 1. Example: a point straight above the centre has vector (0,-r), which gives an
		/// angle of -90 and a hue of 0.25, the same place GetColorPosition puts hue 0.25. The
		/// distance over Radius is 1 at the rim.
		/// </summary>
		public Color ColorAtPosition(Point screenPosition, Color sourceColor) {
			Hsb.Color hsbColor = Hsb.Color.FromRgbColor(sourceColor);
			Vector vector = new Vector(screenPosition.X - Center.X, screenPosition.Y - Center.Y);
			double radians = Vector.AngleBetween(vector, new Vector(-1.0, 0.0));
			hsbColor.ScH = (float)(radians + 180.0) / 360.0f;
			switch (EditMode) {
				case EditModes.HueAndBrightness:
					hsbColor.ScB = (float)(vector.Length / Radius);
					break;
				case EditModes.HueAndSaturation:
					hsbColor.ScS = (float)(vector.Length / Radius);
					break;
			}
			if (hsbColor.ScB == 0f) {
				hsbColor.ScB = 0.00001f;
			}
			if (hsbColor.ScS == 0f) {
				hsbColor.ScS = 0.00001f;
			}
			Color color = hsbColor.ToRgbColor();
			return color;
		}

		/// <summary>
		/// Checks against the current item count, so an index that was valid can become invalid
		/// once Items shrinks.
		/// </summary>
		bool IsIndexInvalid(int index) {
			return index < 0 || index >= itemsCore.Count;
		}

		/// <summary>
		/// The outer ring lies outerBorderSize beyond the wheel and the inner ring sits exactly on
		/// its edge; new brushes are made on each call.
		/// </summary>
		void UpdateBorder() {
			outerBorder.Stroke = new SolidColorBrush(Colors.Black);
			outerBorder.StrokeThickness = outerBorderSize;
			outerBorder.Arrange(new Rect(Center.X - Radius - outerBorderSize, Center.Y - Radius - outerBorderSize, 2.0 * (Radius + outerBorderSize), 2.0 * (Radius + outerBorderSize)));
			innerBorder.Stroke = new SolidColorBrush(Colors.White);
			innerBorder.StrokeThickness = innerBorderSize;
			innerBorder.Arrange(new Rect(Center.X - Radius, Center.Y - Radius, 2.0 * Radius, 2.0 * Radius));
		}

		void SubscribeColorWheelPresenterEvents() {
			colorWheelPresenter.HotItemChanged += OnHotItemChanged;
			colorWheelPresenter.ItemDragStarted += OnItemDragStarted;
			colorWheelPresenter.ItemDragDelta += OnItemDragDelta;
			colorWheelPresenter.ItemDragEnded += OnItemDragEnded;
		}

		/// <summary>
		/// An unbounded side takes the other side's size so the result is square, and 100x100 is
		/// used when both sides are unbounded. Finite constraints are returned unchanged.
		/// </summary>
		protected override Size MeasureOverride(Size constraint) {
			Size desiredSize = constraint;
			const double defaultWidth = 100;
			if (Double.IsNaN(desiredSize.Height) || Double.IsInfinity(desiredSize.Height)) {
				if (Double.IsNaN(desiredSize.Width) || Double.IsInfinity(desiredSize.Width)) {
					desiredSize = new Size(defaultWidth, defaultWidth);
				} else {
					desiredSize = new Size(desiredSize.Width, desiredSize.Width);
				}
			} else if (Double.IsNaN(desiredSize.Width) || Double.IsInfinity(desiredSize.Width)) {
				desiredSize = new Size(desiredSize.Height, desiredSize.Height);
			}
			colorWheelPresenter.InvalidateArrange();
			backgroundImage.InvalidateArrange();
			innerBorder.InvalidateArrange();
			innerBorder.InvalidateArrange();
			return desiredSize;
		}

		/// <summary>
		/// Radius is half the smaller side minus the outer border, with 0 as the lowest value.
		/// Example: 200x150 gives Center (100,75) and Radius 73, so the presenter is placed at
		/// (29,4) with size 142x142.
		/// </summary>
		protected override Size ArrangeOverride(Size arrangeSize) {
			Center = new Point(arrangeSize.Width / 2.0, arrangeSize.Height / 2.0);
			Radius = (arrangeSize.Width > arrangeSize.Height)
				? arrangeSize.Height / 2.0 - outerBorderSize
				: arrangeSize.Width / 2.0 - outerBorderSize;
			if (Radius < 0) { Radius = 0; }
			// Each child is rebuilt only when its arrangement has been invalidated, for example by
			// MeasureOverride.
			if (!backgroundImage.IsArrangeValid) {
				UpdateBackgroundImage();
			}
			if (!innerBorder.IsArrangeValid || !outerBorder.IsArrangeValid) {
				UpdateBorder();
			}
			if (!colorWheelPresenter.IsArrangeValid) {
				colorWheelPresenter.Arrange(new Rect(Center.X - Radius + outerBorderSize,
					Center.Y - Radius + outerBorderSize,
					Math.Max(0,2.0 * (Radius - outerBorderSize))
					,Math.Max(0,2.0 * (Radius - outerBorderSize))));
			}
			return arrangeSize;
		}

		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
		}

		void OnItemsCollectionChanged(Object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
			StartLazyUpdate();
		}

		/// <summary>
		/// Sets Highlighted on the presenter's item objects but leaves HighlightedIndex unchanged,
		/// so the next lazy rebuild sets these flags from HighlightedIndex again. A missing item is
		/// reported as index -1.
		/// </summary>
		void OnHotItemChanged(ColorWheelPresenter c, ColorWheelPresenterItem lastHotItem, ColorWheelPresenterItem newHotItem) {
			int newHotItemIndex = -1;
			int prevHotItemIndex = -1;
			if (lastHotItem != null) {
				((ColorWheelPresenterDefaultItem)lastHotItem).Highlighted = false;
				prevHotItemIndex = ((ColorWheelPresenterDefaultItem)lastHotItem).Index;
			}
			if (newHotItem != null) {
				((ColorWheelPresenterDefaultItem)newHotItem).Highlighted = true;
				newHotItemIndex = ((ColorWheelPresenterDefaultItem)newHotItem).Index;
			}
			if (HotItemChanged != null) {
				HotItemChanged(this, newHotItemIndex, prevHotItemIndex);
			}
			colorWheelPresenter.InvalidateVisual();
		}

		void OnItemMouseRightButton(ColorWheelPresenter c, ColorWheelPresenterItem item, MouseButtonEventArgs e) {
		}

		void OnItemMouseDoubleClick(ColorWheelPresenter c, ColorWheelPresenterItem item, MouseButtonEventArgs e) {
		}

		/// <summary>
		/// Selecting the dragged item raises SelectedIndexChanged and copies its colour into
		/// SelectedColor.
		/// </summary>
		void OnItemDragStarted(ColorWheelPresenter c, ColorWheelPresenterItem item) {
			SelectedIndex = ((ColorWheelPresenterDefaultItem)item).Index;
		}

		/// <summary>
		/// Fires only when the item whose drag ended is still the selected one.
		/// </summary>
		void OnItemDragEnded(ColorWheelPresenter c, ColorWheelPresenterItem item) {
			if (SelectedIndex == ((ColorWheelPresenterDefaultItem)item).Index && EndDrag != null) {
				EndDrag(this);
			}
		}

		/// <summary>
		/// Goes through OnSelectedColorChanged, which updates the selected item in Items and raises
		/// SelectedColorDragged.
		/// </summary>
		void OnItemDragDelta(ColorWheelPresenter c, ColorWheelPresenterItem item, Color newColorValue) {
			SelectedColor = newColorValue;
		}
	}	

	/// <summary>
	/// Used for the BaseIndex slot in UpdateColorWheelPresenterItems; its fixed 30x30 client size
	/// replaces the size that the default item class reports.
	/// </summary>
	class ColorWheelPresenterBasedItem : ColorWheelPresenterDefaultItem {
		public override Size ClientSize {
			get {
				return new Size(30, 30);
			}
		}
	}
}
