/*
 * XAML markup extension that returns a Binding to the PrintPreviewProperty value on the nearest
 * ancestor BarManager. It passes its mode, converter, converter parameter and update trigger
 * through to that Binding.
 */
namespace DevExpress.Wpf.Printing {
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Markup;
	using DevExpress.Wpf.Bars;
	using DevExpress.Wpf.Printing.UI;

	public class PrintPreviewBindingExtension : MarkupExtension {
		public BindingMode Mode { get; set; }
		public string Path { get; set; }
		public IValueConverter Converter { get; set; }
		public object ConverterParameter { get; set; }
		public UpdateSourceTrigger UpdateSourceTrigger { get; set; }
		public PrintPreviewBindingExtension() {
			Mode = BindingMode.Default;
		}
		public override object ProvideValue(IServiceProvider serviceProvider) {
			var biding = new Binding() { Mode = Mode, Path = GetBindingPath(), 
										 RelativeSource = new RelativeSource { Mode = RelativeSourceMode.FindAncestor, AncestorType = typeof(BarManager) },
										 Converter = Converter, ConverterParameter = ConverterParameter, UpdateSourceTrigger = UpdateSourceTrigger};
			return biding;
		}
		PropertyPath GetBindingPath() {
			if(string.IsNullOrEmpty(Path))
				return new PropertyPath(PrintPreview.PrintPreviewProperty);
			// For a Path of "SelectedPageNumber", this produces "(0).SelectedPageNumber", where
			// (0) is PrintPreviewProperty, so the binding reads that member of the preview. With
			// no Path, it binds to the preview itself.
			return new PropertyPath("(0)." + Path, PrintPreview.PrintPreviewProperty);
		}
	}
}
