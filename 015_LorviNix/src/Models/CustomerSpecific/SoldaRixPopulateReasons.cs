/*
 * Command that fills the view model's resend reason with the model's default text and shows the
 * resend reason field.
 */
using LorviNix.ViewModels;
using System;
using System.Windows.Input;

namespace LorviNix.Models.CustomerSpecific
{
    public class SoldaRixPopulateReasons : ICommand
    {
        private ItineraryGenerateOptions _model;
        private ItineraryGenerateViewModel _vModel;

        public event EventHandler CanExecuteChanged;


        public SoldaRixPopulateReasons(ItineraryGenerateViewModel vModel)
        {
            _vModel = vModel;
        }

        /// <summary>
        /// Always enabled, so WPF never disables controls bound to this command.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _vModel.TELVONEXResendReason = _vModel.Model.TPEDefaultResendReasonText;
            _vModel.TELVONEXShowResendReasonField = true;
        }
    }
}
