using System.Windows;

namespace LorviNix
{
    /// <summary>
    /// Shows the generated itinerary in wBrowser, with Copy and Send bound to the view model.
    /// </summary>
    public partial class PreviewWindow : Window
    {
        public PreviewWindow()
        {
            InitializeComponent();
        }
    }
}
