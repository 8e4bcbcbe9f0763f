using System.Windows;

namespace DecoderSuite
{
    /// <summary>
    /// Lists the sections a decoder run could not read; Window1 fills ErrorLV.
    /// </summary>
    public partial class ErrorsOccured : Window
    {
        public ErrorsOccured()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
