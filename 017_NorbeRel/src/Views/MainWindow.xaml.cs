using System.ComponentModel;
using System.Windows;
using NorbeRel.ViewModel;

namespace NorbeRel.Views
{
    /// <summary>
    /// The main window, bound to MainViewModel through the "Locator" resource.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// While a schedule is active (CanExit false) closing only hides the window, so the scheduled runs go on.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!((MainViewModel)DataContext).CanExit)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
