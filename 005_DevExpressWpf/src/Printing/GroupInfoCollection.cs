/*
 * GroupInfo pairs a group header template with its print options. The parameterless and
 * one-argument constructors create a new default GroupPrintOptions. GroupInfoCollection is an
 * observable list of GroupInfo objects.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace DevExpress.Wpf.Printing {
	public class GroupInfo {
		public GroupPrintOptions PrintOptions { get; private set; }
		public DataTemplate HeaderTemplate { get; set; }
		public GroupInfo()
			: this(null) {
		}
		public GroupInfo(DataTemplate headerTemplate)
			: this(headerTemplate, new GroupPrintOptions()) {
		}
		public GroupInfo(DataTemplate headerTemplate, GroupPrintOptions printOptions)
			: base() {
			HeaderTemplate = headerTemplate;
			PrintOptions = printOptions;
		}
	}
	public class GroupInfoCollection : ObservableCollection<GroupInfo> {
		public GroupInfoCollection() : base() {
		}
	}
}
