/*
 * Turns a WPF visual tree into printing bricks. ToBrick wraps the root element in a panel brick
 * sized to its actual size, then walks the tree and creates a brick for each element whose export
 * settings name a target type. Each brick's bounds, style and content are read from attached
 * export settings. Styles are cached by key across calls until Clear is called, so equal keys
 * share one BrickStyle instance.
 */
namespace DevExpress.Wpf.Printing.Native {
	using System;
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Forms;
	using System.Windows.Controls;
	using System.Windows.Interop;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Printing;
	using DevExpress.Wpf.Printing.Native;
	using DevExpress.Wpf.Core.Native;
	using DevExpress.XtraPrinting;
	using DevExpress.XtraPrinting.Native;
	using DevExpress.XtraPrinting.Localization;
	public class BrickCollector {
		PrintingSystemBase ps;
		/// <summary>
		/// Style cache keyed by the collected style values. It lives as long as the collector and
		/// is emptied only by Clear.
		/// </summary>
		Dictionary<BrickStyleKey, BrickStyle> brickStyles = new Dictionary<BrickStyleKey, BrickStyle>();
		public BrickCollector(PrintingSystemBase ps) {
			if(ps == null)
				throw new ArgumentNullException("ps");
			this.ps = ps;
		}
		public PanelBrick ToBrick(FrameworkElementAccessor containerAccessor) {
			var d = containerAccessor.FrameworkElement;
			var panelBrick = new PanelBrick() {
				Value = containerAccessor,
				Style = new BrickStyle(),
			};
			// Pixel sizes are converted to document units. The panel starts at 0,0 and spans the
			// element's actual width and height.
			panelBrick.Initialize(ps, GraphicsUnitConverter2.PixelToDoc(new RectangleF(0, 0, (float)d.ActualWidth, (float)d.ActualHeight)));
			// The root is passed as its own parent, so a brick made for the root itself is placed
			// at its own origin.
			CollectBricks(d, d, panelBrick);
			return panelBrick;
		}
		public void Clear() {
			brickStyles.Clear();
		}
		/// <summary>
		/// Elements with target type None get no brick, but their children are still visited. A
		/// child of a container brick goes into that brick, positioned relative to the container
		/// element. Any other child goes into the current panel, relative to the nearest ancestor
		/// that owns a panel.
		/// </summary>
		void CollectBricks(DependencyObject d, DependencyObject parent, PanelBrick panelBrick) {
			var brick = CreateBrick(ExportSettings.GetTargetType(d), TextExportSettings.GetNoTextExport(d));
			if(brick != null) {
				FrameworkElementAccessor.SetAssociatedBrick(d, brick);
				InitializeBrick(brick, d, parent);
				panelBrick.Bricks.Add(brick);
			}
			var childCount = VisualTreeHelper.GetChildrenCount(d);
			for(var i = 0; i < childCount; i++) {
				var child = VisualTreeHelper.GetChild(d, i);
				var panel = brick as PanelBrick;
				if(panel != null) {
					CollectBricks(child, d, panel);
				} else {
					CollectBricks(child, parent, panelBrick);
				}
			}
		}
		void InitializeBrick(VisualBrick brick, DependencyObject obj, DependencyObject parent) {
			var rect = LayoutHelper.GetRelativeElementRect((UIElement)obj, (UIElement)parent);
			brick.Initialize(ps, GraphicsUnitConverter2.PixelToDoc(new RectangleF((float)rect.X, (float)rect.Y, (float)rect.Width, (float)rect.Height)));
			brick.Url = ExportSettings.GetUrl(obj);
			var styleKey = CreateBrickStyleKey(brick, obj);
			BrickStyle key = null;
			// Reuses a cached style when an equal key was seen before. Otherwise it builds a new
			// style and stores it for later bricks.
			if(!brickStyles.TryGetValue(styleKey, out key)) {
				key = CreateBrickStyle(styleKey);
				brickStyles.Add(styleKey, key);
			}
			brick.Style = key;
			if(brick is PageInfoBrick) {
				var pageInfoBrick = (PageInfoBrick)brick;
				pageInfoBrick.Format = PageNumberExportSettings.GetFormat(obj);
				pageInfoBrick.PageInfo = PageNumberKindConverter.ToPageInfo(PageNumberExportSettings.GetKind(obj));
			} else if(brick is TextBrick) {
				// Uses the exported text setting when it is not null, and falls back to the
				// element's TextBlock.Text value otherwise.
				brick.Text = TextExportSettings.GetText(obj) ?? (string)obj.GetValue(TextBlock.TextProperty);
				brick.TextValue = TextExportSettings.GetTextValue(obj);
				brick.TextValueFormatString = TextExportSettings.GetTextValueFormatString(obj);
			} else if(brick is ImageBrick) {
				var imageBrick = (ImageBrick)brick;
				// A GDI bitmap of the element is made only outside a browser host. Inside a
				// browser the brick's image is left unset.
				if(!BrowserInteropHelper.IsBrowserHosted) {
					imageBrick.Image = (System.Drawing.Image)DrawingConverter.CreateGdiBitmap((FrameworkElement)obj);
				}
				imageBrick.SizeMode = PictureBoxSizeMode.Normal;
			} else if(brick is DevExpress.XtraPrinting.CheckBoxBrick) {
				var checkBoxBrick = (DevExpress.XtraPrinting.CheckBoxBrick)brick;
				checkBoxBrick.CheckState = ToCheckState(BooleanExportSettings.GetIsChecked(obj));
			}
		}
		/// <summary>
		/// Colors and border thickness are read for every brick. Font, padding, alignment and
		/// wrapping are filled in only for text bricks.
		/// </summary>
		static BrickStyleKey CreateBrickStyleKey(VisualBrick brick, DependencyObject obj) {
			var styleKey = new BrickStyleKey();
			styleKey.BackColor = ExportSettings.GetBackground(obj);
			styleKey.ForeColor = ExportSettings.GetForeground(obj);
			styleKey.BorderColor = ExportSettings.GetBorderColor(obj);
			styleKey.BorderThickness = ExportSettings.GetBorderThickness(obj);
			if(brick is TextBrick) {
				styleKey.FontFamily = TextExportSettings.GetFontFamily(obj);
				styleKey.FontStyle = TextExportSettings.GetFontStyle(obj);
				styleKey.FontWeight = TextExportSettings.GetFontWeight(obj);
				styleKey.FontSize = TextExportSettings.GetFontSize(obj);
				styleKey.Padding = TextExportSettings.GetPadding(obj);
				styleKey.HorizontalAlignment = TextExportSettings.GetHorizontalAlignment(obj);
				styleKey.VerticalAlignment = TextExportSettings.GetVerticalAlignment(obj);
				styleKey.TextWrapping = TextExportSettings.GetTextWrapping(obj);
			}
			return styleKey;
		}
		static BrickStyle CreateBrickStyle(BrickStyleKey styleKey) {
			var style = BrickStyle.CreateDefault();
			style.BackColor = DrawingConverter.ToGdiColor(styleKey.BackColor);
			style.ForeColor = DrawingConverter.ToGdiColor(styleKey.ForeColor);
			style.BorderColor = DrawingConverter.ToGdiColor(styleKey.BorderColor);
			style.BorderStyle = BrickBorderStyle.Inset;
			InitializeBorder(style, styleKey.BorderThickness);
			// Keys with no font family skip font, padding, alignment and string format, which is
			// the case for every non-text key.
			if(styleKey.FontFamily != null) {
				style.Font = DrawingConverter.CreateGdiFont(styleKey.FontFamily, styleKey.FontStyle, styleKey.FontWeight, (float)styleKey.FontSize);
				style.Padding = new PaddingInfo((int)styleKey.Padding.Left, (int)styleKey.Padding.Right, (int)styleKey.Padding.Top, (int)styleKey.Padding.Bottom, GraphicsUnit.Pixel);
				style.TextAlignment = DrawingConverter.ToXtraPrintingTextAlignment(styleKey.HorizontalAlignment, styleKey.VerticalAlignment);
				// FitBlackBox and NoClip are always set; NoWrap is added only when the element's
				// wrapping is NoWrap.
				var stringFormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.NoClip;
				if(styleKey.TextWrapping == TextWrapping.NoWrap)
					stringFormatFlags |= StringFormatFlags.NoWrap;
				style.StringFormat = DevExpress.XtraPrinting.BrickStringFormat.Create(style.TextAlignment, stringFormatFlags);
			}
			return style;
		}
		/// <summary>
		/// Builds a fresh style straight from the element's settings without touching the cache.
		/// </summary>
		public static BrickStyle CreateBrickStyle(VisualBrick brick, DependencyObject obj) {
			return CreateBrickStyle(CreateBrickStyleKey(brick, obj));
		}
		/// <summary>
		/// Sets the border width and the visible sides from a WPF thickness. The first positive
		/// side gives the width, and every other positive side must match it. For example, (0, 2,
		/// 0, 2) yields width 2 with sides Top and Bottom, (1, 2, 0, 0) throws, and all zeros yield
		/// width 0 with no sides.
		/// </summary>
		static void InitializeBorder(BrickStyle style, Thickness thickness) {
			var thicknesses = new double[] {
				thickness.Left, thickness.Top, thickness.Right, thickness.Bottom
			};
			double borderThickness = 0;
			foreach(var index in thicknesses) {
				var currentThickness = (double)index;
				if(currentThickness > 0) {
					borderThickness = currentThickness;
					break;
				}
			}
			if(borderThickness > 0) {
				foreach(var value in thicknesses) {
					var currentThickness = (double)value;
					if(currentThickness > 0 && currentThickness != borderThickness) {
						throw new NotSupportedException("All rectangle borders must have the same thickness. In addition, any border can have a zero thickness, which means that this border is invisible.");
					}
				}
			}
			style.BorderWidth = (float)borderThickness;
			var borderSides = new DevExpress.XtraPrinting.BorderSide[] { DevExpress.XtraPrinting.BorderSide.Left, DevExpress.XtraPrinting.BorderSide.Top, DevExpress.XtraPrinting.BorderSide.Right, DevExpress.XtraPrinting.BorderSide.Bottom};
			style.Sides = DevExpress.XtraPrinting.BorderSide.None;
			// The side array follows the same Left, Top, Right, Bottom order as the thickness
			// array, so each index pairs a thickness with its side.
			for(var i = 0; i < borderSides.Length; i++) {
				if(thicknesses[i] > 0) {
					style.Sides |= borderSides[i];
				}
			}
		}
		/// <summary>
		/// A null value becomes Indeterminate.
		/// </summary>
		static System.Windows.Forms.CheckState ToCheckState(bool? obj) {
			if(obj.HasValue) {
				return obj.Value ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked;
			} else {
				return System.Windows.Forms.CheckState.Indeterminate;
			}
		}
		/// <summary>
		/// Maps a target type to a new brick and returns null for None. Text gives a plain text
		/// brick unless text export is turned off for the element.
		/// </summary>
		internal static VisualBrick CreateBrick(TargetType targetType, bool noTextExport) {
			switch(targetType) {
				case TargetType.None:
					return null;
				case TargetType.Text:
					if(!noTextExport)
						return new DevExpress.XtraPrinting.TextBrick();
					return new DevExpress.XtraPrinting.Native.NoTextExportTextBrick();
				case TargetType.Container:
					return new DevExpress.XtraPrinting.PanelBrick();
				case TargetType.Image:
					return new DevExpress.XtraPrinting.ImageBrick();
				case TargetType.CheckBox:
					return new DevExpress.XtraPrinting.CheckBoxBrick();
				case TargetType.PageNumber:
					return new DevExpress.XtraPrinting.PageInfoBrick();
			}
			// Reached for any target type value that no case handles.
			throw new ArgumentException("Unexpected targetType", "targetType");
		}
	}
}
