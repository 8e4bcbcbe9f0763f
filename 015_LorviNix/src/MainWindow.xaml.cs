using System.Windows;

namespace LorviNix
{
    /// <summary>
    /// The main window; everything it shows is bound to its ItineraryGenerateViewModel.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
