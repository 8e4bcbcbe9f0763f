// Stand-in for the WPF export settings and converters of the DevExpress library that 004 calls;
// not the real library. Compiled into 004's assembly.
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.Data.Printing.Native;
using DevExpress.Wpf.Printing.UI;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Localization;

namespace DevExpress.Wpf.Printing {
	/// <summary>
	/// Attached settings that say how an element is exported; unset, an element is not exported.
	/// </summary>
	public static class ExportSettings {
		internal static DependencyProperty Register<T>(string name, Type ownerType = null) {
			return DependencyProperty.RegisterAttached(name, typeof(T), ownerType ?? typeof(ExportSettings), new PropertyMetadata(default(T)));
		}
		public static readonly DependencyProperty TargetTypeProperty = Register<TargetType>("TargetType");
		public static readonly DependencyProperty UrlProperty = Register<string>("Url");
		public static readonly DependencyProperty BackgroundProperty = Register<Color>("Background");
		public static readonly DependencyProperty ForegroundProperty = Register<Color>("Foreground");
		public static readonly DependencyProperty BorderColorProperty = Register<Color>("BorderColor");
		public static readonly DependencyProperty BorderThicknessProperty = Register<Thickness>("BorderThickness");
		public static TargetType GetTargetType(DependencyObject d) { return (TargetType)d.GetValue(TargetTypeProperty); }
		public static string GetUrl(DependencyObject d) { return (string)d.GetValue(UrlProperty); }
		public static Color GetBackground(DependencyObject d) { return (Color)d.GetValue(BackgroundProperty); }
		public static Color GetForeground(DependencyObject d) { return (Color)d.GetValue(ForegroundProperty); }
		public static Color GetBorderColor(DependencyObject d) { return (Color)d.GetValue(BorderColorProperty); }
		public static Thickness GetBorderThickness(DependencyObject d) { return (Thickness)d.GetValue(BorderThicknessProperty); }
	}
	public static class TextExportSettings {
		static DependencyProperty Register<T>(string name) {
			return ExportSettings.Register<T>(name, typeof(TextExportSettings));
		}
		public static readonly DependencyProperty NoTextExportProperty = Register<bool>("NoTextExport");
		public static readonly DependencyProperty TextProperty = Register<string>("Text");
		public static readonly DependencyProperty TextValueProperty = Register<object>("TextValue");
		public static readonly DependencyProperty TextValueFormatStringProperty = Register<string>("TextValueFormatString");
		public static readonly DependencyProperty FontFamilyProperty = Register<FontFamily>("FontFamily");
		public static readonly DependencyProperty FontStyleProperty = Register<FontStyle>("FontStyle");
		public static readonly DependencyProperty FontWeightProperty = Register<FontWeight>("FontWeight");
		public static readonly DependencyProperty FontSizeProperty = Register<double>("FontSize");
		public static readonly DependencyProperty PaddingProperty = Register<Thickness>("Padding");
		public static readonly DependencyProperty HorizontalAlignmentProperty = Register<HorizontalAlignment>("HorizontalAlignment");
		public static readonly DependencyProperty VerticalAlignmentProperty = Register<VerticalAlignment>("VerticalAlignment");
		public static readonly DependencyProperty TextWrappingProperty = Register<TextWrapping>("TextWrapping");
		public static bool GetNoTextExport(DependencyObject d) { return (bool)d.GetValue(NoTextExportProperty); }
		public static string GetText(DependencyObject d) { return (string)d.GetValue(TextProperty); }
		public static object GetTextValue(DependencyObject d) { return d.GetValue(TextValueProperty); }
		public static string GetTextValueFormatString(DependencyObject d) { return (string)d.GetValue(TextValueFormatStringProperty); }
		public static FontFamily GetFontFamily(DependencyObject d) { return (FontFamily)d.GetValue(FontFamilyProperty); }
		public static FontStyle GetFontStyle(DependencyObject d) { return (FontStyle)d.GetValue(FontStyleProperty); }
		public static FontWeight GetFontWeight(DependencyObject d) { return (FontWeight)d.GetValue(FontWeightProperty); }
		public static double GetFontSize(DependencyObject d) { return (double)d.GetValue(FontSizeProperty); }
		public static Thickness GetPadding(DependencyObject d) { return (Thickness)d.GetValue(PaddingProperty); }
		public static HorizontalAlignment GetHorizontalAlignment(DependencyObject d) { return (HorizontalAlignment)d.GetValue(HorizontalAlignmentProperty); }
		public static VerticalAlignment GetVerticalAlignment(DependencyObject d) { return (VerticalAlignment)d.GetValue(VerticalAlignmentProperty); }
		public static TextWrapping GetTextWrapping(DependencyObject d) { return (TextWrapping)d.GetValue(TextWrappingProperty); }
	}
}
namespace DevExpress.Wpf.Printing.Native {
	/// <summary>
	/// The style settings of a brick; equal settings give equal keys.
	/// </summary>
	public struct BrickStyleKey {
		public Color BackColor { get; set; }
		public Color ForeColor { get; set; }
		public Color BorderColor { get; set; }
		public Thickness BorderThickness { get; set; }
		public Thickness Padding { get; set; }
		public FontFamily FontFamily { get; set; }
		public FontStyle FontStyle { get; set; }
		public FontWeight FontWeight { get; set; }
		public double FontSize { get; set; }
		public HorizontalAlignment HorizontalAlignment { get; set; }
		public VerticalAlignment VerticalAlignment { get; set; }
		public TextWrapping TextWrapping { get; set; }
	}
	public static class DrawingConverter {
		public static System.Drawing.Bitmap CreateGdiBitmap(FrameworkElement element) {
			var bitmap = new RenderTargetBitmap(Math.Max(1, (int)Math.Ceiling(element.ActualWidth)), Math.Max(1, (int)Math.Ceiling(element.ActualHeight)), 96, 96, PixelFormats.Pbgra32);
			bitmap.Render(element);
			var encoder = new PngBitmapEncoder();
			encoder.Frames.Add(BitmapFrame.Create(bitmap));
			var stream = new MemoryStream();
			encoder.Save(stream);
			return new System.Drawing.Bitmap(stream);
		}
		public static System.Drawing.Color ToGdiColor(Color color) {
			return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
		}
		/// <summary>
		/// WPF sizes are in 1/96 inch, GDI font sizes here in pixels too.
		/// </summary>
		public static System.Drawing.Font CreateGdiFont(FontFamily family, FontStyle style, FontWeight weight, float size) {
			var gdiStyle = System.Drawing.FontStyle.Regular;
			if(weight.ToOpenTypeWeight() >= FontWeights.Bold.ToOpenTypeWeight()) gdiStyle |= System.Drawing.FontStyle.Bold;
			if(style != FontStyles.Normal) gdiStyle |= System.Drawing.FontStyle.Italic;
			return new System.Drawing.Font(family.Source, size > 0 ? size : 12f, gdiStyle, System.Drawing.GraphicsUnit.Pixel);
		}
		public static DevExpress.XtraPrinting.TextAlignment ToXtraPrintingTextAlignment(HorizontalAlignment horizontal, VerticalAlignment vertical) {
			int column = horizontal == HorizontalAlignment.Center ? 1 : horizontal == HorizontalAlignment.Right ? 2 : 0;
			int row = vertical == VerticalAlignment.Center ? 1 : vertical == VerticalAlignment.Bottom ? 2 : 0;
			return (DevExpress.XtraPrinting.TextAlignment)(row * 3 + column);
		}
	}
	public abstract class CustomPaginator : DocumentPaginator {
	}
	/// <summary>
	/// The pages of another paginator at the given indices, in their order.
	/// </summary>
	public class PageRangeCustomPaginator : DocumentPaginator {
		readonly CustomPaginator paginator;
		readonly int[] pageIndices;
		public PageRangeCustomPaginator(CustomPaginator paginator, int[] pageIndices) {
			this.paginator = paginator;
			this.pageIndices = pageIndices;
		}
		public override DocumentPage GetPage(int pageNumber) { return paginator.GetPage(pageIndices[pageNumber]); }
		public override bool IsPageCountValid { get { return true; } }
		public override int PageCount { get { return pageIndices.Length; } }
		public override Size PageSize { get { return paginator.PageSize; } set { paginator.PageSize = value; } }
		public override IDocumentPaginatorSource Source { get { return paginator.Source; } }
	}
	/// <summary>
	/// Page-number text from (kind, format, current page, total pages); the format gets the
	/// current page as {0} and the total as {1}.
	/// </summary>
	public class PageNumberConverter : IMultiValueConverter {
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
			string format = values[1] as string;
			return string.Format(culture, string.IsNullOrEmpty(format) ? "{0}" : format, values[2], values[3]);
		}
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
	public static class MessageBoxHelper {
		public static MessageBoxResult Show(PreviewStringId id, string[] args, MessageBoxButton button, MessageBoxImage icon) {
			string text = id == PreviewStringId.PageNotFound_Error_Text ? "There is no page {0} in this document." : "The page setup cannot be shown: no printer is available.";
			return MessageBox.Show(string.Format(text, args), PrintPreviewLocalizer.GetString(PrintPreviewStringId.MsgCaption), button, icon);
		}
	}
}
namespace DevExpress.Wpf.Printing.UI {
	/// <summary>
	/// This window has no content in this stub, so nothing in it binds to the options the presenter
	/// sets as its data context; the library's view holds the password and permission fields.
	/// </summary>
	public class PdfPasswordSecurityOptionsView : Window {
	}
}
namespace DevExpress.Data.Printing.Native {
	/// <summary>
	/// Shows the options in the view: the view binds to them.
	/// </summary>
	public class PdfPasswordSecurityOptionsPresenter {
		readonly PdfPasswordSecurityOptions options;
		readonly PdfPasswordSecurityOptionsView view;
		public PdfPasswordSecurityOptionsPresenter(PdfPasswordSecurityOptions options, PdfPasswordSecurityOptionsView view) {
			this.options = options;
			this.view = view;
		}
		public void Initialize() {
			view.DataContext = options;
		}
	}
}
