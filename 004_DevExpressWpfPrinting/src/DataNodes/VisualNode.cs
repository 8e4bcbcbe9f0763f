/*
 * A leaf data node that holds one data item and has no children. GetDetail builds its row element
 * from the root's item template and flags that row as even or odd by its index.
 */
namespace DevExpress.Wpf.Printing.DataNodes {
	using System;
	using System.Windows;
	using DevExpress.XtraPrinting.DataNodes;
	class VisualNode : VisualNodeBase, IVisualDetailNode {
		readonly object data;
		public VisualNode(IDataNode parent, int index, object data) : base(parent, index) {
			this.data = data;
		}
		public override bool CanGetChild(int index) {
			return false;
		}
		protected override IDataNode CreateChildNode(int index) {
			throw new NotSupportedException();
		}
		public FrameworkElement GetDetail() {
			var detail = Root.RowsContainer.CreateRowElement(Root.ItemTemplate, data, true);
			if(detail != null)
				DataRowInfo.SetIsEven(detail, Index % 2 == 0);
			return detail;
		}
	}
}
