/*
 * Adds the addresses typed into the options model's input text to its email list. It splits the
 * text on semicolons, trims each piece, skips blanks and adds an address only if
 * EmailAddressComparer finds no match. New entries start selected, and the input is cleared
 * afterwards.
 */
using LorviNix.Helpers;
using LorviNix.Models;
using System;
using System.Linq;
using System.Windows.Input;

namespace LorviNix.Commands
{
    public class AddEmailCommand : ICommand
    {
        private ItineraryGenerateOptions _model;

        public AddEmailCommand(ItineraryGenerateOptions model)
        {
            this._model = model;
        }

        public bool CanExecute(object parameter)
        {
            return !string.IsNullOrEmpty(_model.EmailAddressToAdd);
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public void Execute(object parameter)
        {

            // Example: "a@x; ;b@x;a@x" adds a@x and b@x; the blank piece is skipped, and the last
            // a@x matches the entry added earlier in this loop.
            foreach (var email in _model.EmailAddressToAdd.Split(';'))
            {

                string thisEmailAddress = email.Trim();
                if (!string.IsNullOrEmpty(thisEmailAddress))
                {
                    var newEmail = new EmailAddress { Email = thisEmailAddress, IsSelected = true };

                    if (!_model.Emails.Contains(newEmail, new EmailAddressComparer()))
                    {
                        _model.Emails.Add(newEmail);
                    }
                }
            }

            _model.EmailAddressToAdd = string.Empty;
        }
    }
}
