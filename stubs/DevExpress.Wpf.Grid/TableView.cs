// A stand-in for the DevExpress WPF grid's TableView (DevExpress.Wpf.Grid 9.3), not the real
// library: a read-only WPF DataGrid with a column per property and a plain print preview.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace DevExpress.Wpf.Grid
{
    public class TableView : DataGrid
    {
        public TableView()
        {
            AutoGenerateColumns = true;
            IsReadOnly = true;
        }

        public void BestFitColumns()
        {
            foreach (var column in Columns) column.Width = DataGridLength.Auto;
        }

        /// <summary>
        /// Shows the rows as a paged document, modal over owner; the reader prints it.
        /// </summary>
        public void ShowPrintPreviewDialog(Window owner)
        {
            var rows = new TableRowGroup();
            rows.Rows.Add(Row(Columns.Select(c => Convert.ToString(c.Header)), FontWeights.Bold));
            foreach (var item in Items)
                rows.Rows.Add(Row(Columns.Select(c => CellText(c, item)), FontWeights.Normal));
            var table = new Table();
            table.RowGroups.Add(rows);
            var reader = new FlowDocumentReader { ViewingMode = FlowDocumentReaderViewingMode.Page, Document = new FlowDocument(table) { FontSize = 11 } };
            new Window { Owner = owner, Title = "Print Preview", Width = 900, Height = 700, Content = reader }.ShowDialog();
        }

        private static TableRow Row(System.Collections.Generic.IEnumerable<string> texts, FontWeight weight)
        {
            var row = new TableRow();
            foreach (var text in texts) row.Cells.Add(new TableCell(new Paragraph(new Run(text)) { FontWeight = weight }));
            return row;
        }

        private static string CellText(DataGridColumn column, object item)
        {
            var path = ((column as DataGridBoundColumn)?.Binding as Binding)?.Path?.Path;
            return path == null ? "" : Convert.ToString(item.GetType().GetProperty(path)?.GetValue(item, null));
        }
    }
}
