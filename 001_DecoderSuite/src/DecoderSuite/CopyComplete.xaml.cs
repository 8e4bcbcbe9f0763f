using System.Windows;

namespace DecoderSuite
{
    /// <summary>
    /// Shown without blocking after each copy to the clipboard.
    /// </summary>
    public partial class CopyComplete : Window
    {
        public CopyComplete()
        {
            InitializeComponent();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
