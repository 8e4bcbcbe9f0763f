/*
 * Plain data pairing a group name with a list of theme names.
 */
using System.Collections.Generic;
using System.Windows;

namespace DevExpress.Wpf.Utils.Themes
{
	public class ThemeGroup {
		public string Name { get; set; }
		public List<string> Themes { get; set; }
	}
}
