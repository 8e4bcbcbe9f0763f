/*
 * Builds a ContentPresenter that shows dataContext, with its ContentTemplate bound to the property
 * of source that has the same name as contentTemplateProperty. Changing that property on source
 * therefore swaps the template. The two-argument overload leaves Content null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DevExpress.Wpf.Core.Native {
	public class TemplateHelper {
		public static ContentPresenter CreateBindedContentPresenter(object source, DependencyProperty contentTemplateProperty, object dataContext) {
			ContentPresenter presenter = new ContentPresenter();
			presenter.Content = dataContext;
			Binding binding = new Binding(contentTemplateProperty.Name)
			{
				Source = source
			};
			presenter.SetBinding(ContentPresenter.ContentTemplateProperty, binding);
			return presenter;
		}
		public static ContentPresenter CreateBindedContentPresenter(object source, DependencyProperty contentTemplateProperty) {
			return CreateBindedContentPresenter(source, contentTemplateProperty, null);
		}
	}
}
