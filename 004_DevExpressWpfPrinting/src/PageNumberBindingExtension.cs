/*
 * Builds a one-way MultiBinding for XAML that reads four properties from the target element
 * itself: the page number kind and format from PageNumberExportSettings, and the current and total
 * page from PageNumberInfo. PageNumberConverter receives these values in the order they are added,
 * so that order must stay in step with the converter.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.XtraPrinting.DataNodes;
using DevExpress.Wpf.Printing.Native;
using System.Windows;

namespace DevExpress.Wpf.Printing {
    public class PageNumberBindingExtension : MarkupExtension {
        public override object ProvideValue(IServiceProvider serviceProvider) {
            MultiBinding multiBinding = new MultiBinding();
            multiBinding.Converter = new PageNumberConverter();
            AddBinding(multiBinding, PageNumberExportSettings.KindProperty);
            AddBinding(multiBinding, PageNumberExportSettings.FormatProperty);
            AddBinding(multiBinding, PageNumberInfo.CurrentProperty);
            AddBinding(multiBinding, PageNumberInfo.TotalProperty);
            return multiBinding.ProvideValue(serviceProvider);
        }

        private static void AddBinding(MultiBinding multiBinding, DependencyProperty property) {
            // The path "(0)" refers to the first path parameter, here the given dependency
            // property, and RelativeSource Self resolves it on the bound element.
            Binding binding = new Binding() { Mode = BindingMode.OneWay, Path = new PropertyPath("(0)", property), RelativeSource = new RelativeSource {Mode=RelativeSourceMode.Self} };
            multiBinding.Bindings.Add(binding);
        }
    }
}
