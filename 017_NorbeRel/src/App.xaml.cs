using System.Windows;
using NorbeRel.Helpers;
using NorbeRel.ViewModel;

namespace NorbeRel
{
    /// <summary>
    /// Opens the main window through StartupUri; its view model comes from the "Locator" resource.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnExit(ExitEventArgs e)
        {
            ViewModelLocator.Cleanup();
            LogHelper.CloseLogger();
            base.OnExit(e);
        }
    }
}
