/*
 * Wraps a delegate and an optional predicate as a WPF ICommand, so view models can expose lambdas
 * to bindings; Execute and CanExecute go straight to those delegates.
 */
using System;
using System.Windows.Input;

namespace PluginResources.helpers
{
    public class RelayCommand : ICommand
    {
        #region Fields

        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        #endregion

        #region Constructors

        public RelayCommand(Action<object> execute) : this(execute, null) { }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            _execute = execute;
            _canExecute = canExecute;
        }

        #endregion

        #region ICommand Members

        public bool CanExecute(object parameters)
        {
            // Without a predicate the command counts as always executable.
            return _canExecute == null || _canExecute(parameters);
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers are attached to CommandManager.RequerySuggested, so WPF asks CanExecute
            // again whenever it suggests a requery; the command itself never raises the event.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public void Execute(object parameters)
        {
            _execute(parameters);
        }

        #endregion
    }
}
