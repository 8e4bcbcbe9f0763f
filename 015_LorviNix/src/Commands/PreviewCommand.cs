/*
 * Opens a modal preview of the itinerary HTML held by the view model. CanExecute enables the
 * command only once a template is chosen. Where that template shows the agent-name field or the
 * remark selector, the travel agent name or a remark option must also be supplied. Execute shows
 * the wait indicator while a thread-pool task clears and reads PreviewHTML, then loads PreviewHTML
 * into the dialog's browser.
 */
using LorviNix.Models;
using LorviNix.ViewModels;
using Serilog;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace LorviNix.Commands
{
    public class PreviewCommand : ICommand
    {
        private static readonly ILogger _log = SerilogHelper.ZENMETRALogger.ForContext<PreviewCommand>();
        private readonly ItineraryGenerateOptions _model;
        private ItineraryGenerateViewModel _vModel;

        public PreviewCommand(ItineraryGenerateOptions model, ItineraryGenerateViewModel vModel)
        {
            this._model = model;
            this._vModel = vModel;
        }

        public bool CanExecute(object parameter)
        {

            if (_model.SelectedTemplateDefinition == null)
            {
                return false;
            }

            if (_model.SelectedTemplateDefinition.DisplayOptions.AgentNameVisible && string.IsNullOrEmpty(_model.TravelAgent))
            {
                return false;
            }

            if (_model.SelectedTemplateDefinition.DisplayOptions.RemarkSelectorVisible && _model.SelectedRemarkOption == null)
            {
                return false;
            }

            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public async void Execute(object parameter)
        {
            try
            {
                _log.Information("Execute - Generating Preview");
                _vModel.ShowPleaseWait = true;

                await Task.Run(() =>
                {
                    _vModel.PreviewHTML = string.Empty;
                    string htmlstring = _vModel.PreviewHTML;
                });

                _vModel.ShowPleaseWait = false;

                PreviewWindow pWindow = new PreviewWindow();
                // Giving the dialog the main window as its owner keeps it above that window.
                pWindow.Owner = Application.Current.MainWindow;

                pWindow.wBrowser.NavigateToString(_vModel.PreviewHTML);
                pWindow.DataContext = _vModel;
                // ShowDialog blocks until the user closes the preview, so the log line below is
                // written only after that.
                pWindow.ShowDialog();

                _log.Information("Execute - Preview Displayed (waiting user input)");
            }
            catch (Exception ex)
            {
                // Any exception, including one from the background task, is only logged; nothing
                // is shown to the user.
                _log.Error(ex, "General Preview Error");
            }


        }

    }
}
