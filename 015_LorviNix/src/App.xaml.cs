using System.Windows;
using LorviNix.Models;
using LorviNix.ViewModels;
using Pelvirio.ApplicationFramework.Shared.Helpers;

namespace LorviNix
{
    /// <summary>
    /// Starts the logger before any other LorviNix type loads, then the model (which connects to
    /// the GDS and starts reading the booking) and the view model, which answers the model's
    /// redraw events, and shows the main window.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            SerilogHelper.InitLogger("LorviNix");
            ShowMainWindow();
        }

        private void ShowMainWindow()
        {
            var model = new ItineraryGenerateOptions();
            var viewModel = new ItineraryGenerateViewModel(model);
            // The model's refresh is still running; these are in place before it redraws.
            model.SelectDefaultTemplate += viewModel.SelectDefaultTemplate;
            model.SelectDefaultRemark += viewModel.SelectDefaultRemark;
            model.CallRedrawFinished += viewModel.CallRedrawFinished;
            MainWindow = new MainWindow { DataContext = viewModel };
            MainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            SerilogHelper.CloseLogger();
            base.OnExit(e);
        }
    }
}
