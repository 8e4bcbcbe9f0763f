/*
 * Picks zoom-list item templates: Separator items get SeparatorItemTemplate, and every other item,
 * null included, gets ZoomModeItemTemplate.
 */
namespace DevExpress.Wpf.Printing.Native {
    using System.Windows;
    using System.Windows.Controls;

    public class ZoomComboBoxTemplateSelector : DataTemplateSelector {

        public DataTemplate ZoomModeItemTemplate { get; set; }
        public DataTemplate SeparatorItemTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            if(item is Separator) {
                return SeparatorItemTemplate;
            }
            return ZoomModeItemTemplate;
        }
    }
}
