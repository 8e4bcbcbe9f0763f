// A stand-in for the DevExpress WPF grid (DevExpress.Wpf.Grid 9.3), not the real library: it
// carries only the members that DecoderSuite's Window1 uses and shows the rows in a plain WPF grid.
using System.Collections;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Wpf.Grid")]

namespace DevExpress.Wpf.Grid
{
    /// <summary>
    /// Shows its View, which holds the rows of DataSource.
    /// </summary>
    public class GridControl : ContentControl
    {
        public TableView View
        {
            get { return (TableView)Content; }
            set { Content = value; }
        }

        public object DataSource
        {
            get { return View?.ItemsSource; }
            set
            {
                if (View == null) View = new TableView();
                View.ItemsSource = value as IEnumerable;
            }
        }

        /// <summary>
        /// The rows are not grouped here (no column is grouped), so every row is already shown.
        /// </summary>
        public void ExpandAllGroups()
        {
        }
    }
}
