/*
 * Supplies theme resources through the theme-support interface: each of four named themes gets a
 * resource container whose name and relative path are the theme name and whose target type comes
 * from the subclass.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using DevExpress.Wpf.Utils.Themes;

namespace DevExpress.Wpf.Utils.Themes {
	public abstract class DXThemesLoaderBase : ContentControl, ISupportDXThemes {
		protected abstract Type TargetType { get; }
		#region ISupportDXThemes Members

		ResourceContainer CreateContainer(string name) {
			return new ResourceContainer() { Name = name, RelativePath = name, TargetType = TargetType };
		}
		ICollection<ResourceContainer> ISupportDXThemes.GetThemeResources() {
			return new List<ResourceContainer>() { 
				CreateContainer("Azure"), 
				CreateContainer("Office2007Blue"), 
				CreateContainer("Office2007Black"), 
				CreateContainer("Office2007Silver"),
			};
		}

		#endregion
	}
}
