/*
 * A UserControl whose default style is keyed by its own type. It lists two theme resource entries,
 * each pointing to a UserControl folder under its theme.
 */
using DevExpress.Wpf.Utils;
using System.Windows.Controls;
using System.Collections.Generic;
using DevExpress.Wpf.Utils.Themes;
using System.Windows;
namespace DevExpress.Wpf.Core {
	[SupportDXTheme]
	public class ThemedUserControl : UserControl, ISupportDXThemes {
		#region static
		static ThemedUserControl() {
			// Makes WPF look for a default style keyed by ThemedUserControl instead of
			// UserControl.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ThemedUserControl), new FrameworkPropertyMetadata(typeof(ThemedUserControl)));
		}
		#endregion
		ICollection<ResourceContainer> ISupportDXThemes.GetThemeResources() {
			return new List<ResourceContainer>() { 
				new ResourceContainer() { Name = "Azure", TargetType = typeof(ThemedUserControl), RelativePath = "Azure\\UserControl" } ,
				new ResourceContainer() { Name = "Office2007Blue", TargetType = typeof(ThemedUserControl), RelativePath = "Office2007Blue\\UserControl" },
			};
		}
	}
}
