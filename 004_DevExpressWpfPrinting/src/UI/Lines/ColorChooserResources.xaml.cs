/*
 * A shared resource dictionary that loads its XAML into a single static instance and exposes two
 * keyed templates from it by cast.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
namespace DevExpress.Wpf.Printing.UI.Lines {
	class ColorChooserResources : ResourceDictionary {
		static readonly ColorChooserResources instance = new ColorChooserResources();
		bool contentLoaded;
		static public ControlTemplate EditNonEditableTemplate {
			get { return (ControlTemplate)instance["EditNonEditableTemplate"]; }
		}
		static public DataTemplate ItemTemplate {
			get { return (DataTemplate)instance["ItemTemplate"]; }
		}
		private ColorChooserResources() {
			InitializeComponent();
		}
		/// <summary>
		/// This guard stops a second call to the public method from loading the XAML into the same
		/// dictionary again.
		/// </summary>
		public void InitializeComponent() {
			if(contentLoaded) return;
			contentLoaded = true;
			Application.LoadComponent(this, new Uri("/DevExpress.Wpf.Printing.v9.3;component/ui/lines/colorchooserresources.xaml", UriKind.Relative));
		}
	}
}
