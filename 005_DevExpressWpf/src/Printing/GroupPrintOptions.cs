/*
 * Plain settable IGroupPrintOptions values. A new instance has the default Union value and all
 * three page flags set to false.
 */
using DevExpress.XtraPrinting.DataNodes;

namespace DevExpress.Wpf.Printing {
	public class GroupPrintOptions : IGroupPrintOptions {
		#region IGroupPrintOptions Members

		public GroupUnion Union { get; set; }

		public bool PageBreakAfter { get; set; }

		public bool PageBreakBefore { get; set; }

		public bool RepeatHeaderEveryPage { get; set; }

		#endregion
	}
}
