using System.Windows;

namespace LorviNix.View
{
    /// <summary>
    /// Lists the files Save Files wrote (tbFileNames) and the folder they are in (tbSaveFileLocation).
    /// </summary>
    public partial class FileSaveConfirmationView : Window
    {
        public FileSaveConfirmationView()
        {
            InitializeComponent();
        }
    }
}
