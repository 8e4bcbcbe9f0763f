/*
 * Wraps delegates as a WPF ICommand: Execute calls the stored action with the command parameter,
 * and CanExecute consults the optional predicate.
 */
using System;
using System.Windows.Input;

namespace LorviNix.Helpers
{
    public class ActionCommand : ICommand
    {
        private Action<object> _execute;
        private Func<object, bool> _canExecute;

        public ActionCommand(Action<object> execute)
        {
            _execute = execute;
        }

        public ActionCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// With no predicate supplied, the command is always enabled.
        /// </summary>
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(object parameter) => _execute(parameter);


        /// <summary>
        /// Handlers are attached to CommandManager.RequerySuggested, so WPF re-queries CanExecute
        /// on its own.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
