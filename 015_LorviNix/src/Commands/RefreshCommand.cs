/*
 * Reloads the options model on a thread-pool thread while the wait indicator is shown. After the
 * await it redraws the model and refreshes the view model. Errors are logged and shown in a
 * message box.
 */
using LorviNix.Models;
using LorviNix.ViewModels;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Serilog;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace LorviNix.Commands
{
	public class RefreshCommand : ICommand
	{
		private static readonly ILogger _log = SerilogHelper.ZENMETRALogger.ForContext<RefreshCommand>();
		private ItineraryGenerateOptions _model;
		private ItineraryGenerateViewModel _vModel;

		public RefreshCommand(ItineraryGenerateOptions model, ItineraryGenerateViewModel vModel)
		{
			this._model = model;
			this._vModel = vModel;
		}

		public bool CanExecute(object parameter)
		{
			return true;
		}

		/// <summary>
		/// Never raised; CanExecute is always true.
		/// </summary>
		public event EventHandler CanExecuteChanged;

		public async void Execute(object parameter)
		{
			_vModel.ShowPleaseWait = true;
			try
			{
				await Task.Run(() =>
				{
					_model.Refresh();
				});
				_model.CallRedraw();
				_vModel.Refresh();
			}
			catch (Exception ex)
			{
				_log.Error(ex, "Refresh Error");
				MessageBox.Show(ex.Message, "Itinerary to X - Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			finally
			{
				// Clearing the wait flag in finally hides the indicator after a failure as well as
				// after success.
				_vModel.ShowPleaseWait = false;
			}
		}

	}
}
