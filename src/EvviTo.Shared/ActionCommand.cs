/*
 * Adapts plain delegates to ICommand so a view can bind to a method. Execute forwards its
 * parameter to one action, and CanExecute asks an optional predicate.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace EvviTo.Shared
{
    public class ActionCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public ActionCommand(Action<object> execute)
        : this(execute, null)
        {
        }

        /// <summary>
        /// Only execute is required; a null canExecute makes the command always executable.
        /// </summary>
        public ActionCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null) {
                throw new ArgumentNullException("execute");
            }

            _execute = execute;
            _canExecute = canExecute;
        }

        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Nothing raises this event on its own. The owner must call this method when the
        /// predicate's answer may have changed, or bound controls keep their old enabled state.
        /// </summary>
        public void RaiseCanExecuteChanged(EventArgs e) 
        {
            CanExecuteChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Runs the action without consulting CanExecute, so callers that invoke Execute directly
        /// bypass the predicate.
        /// </summary>
        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
