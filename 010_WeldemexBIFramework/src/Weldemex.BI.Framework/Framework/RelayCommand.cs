/*
 * Adapts plain delegates to WPF's ICommand. Execute runs the stored action, and CanExecute returns
 * true when no predicate was supplied. CanExecuteChanged subscribers are attached to
 * CommandManager.RequerySuggested, so WPF re-evaluates command availability on its own requery
 * cycle instead of the command raising the event.
 */
using Weldemex.BI.Framework;
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace Weldemex.BI.ViewModel
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute) : this(execute, null)
        {

        }
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // A missing action is rejected at construction, so Execute never calls null.
            if (execute == null)
                throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
        }

        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove {
                try
                {
                    CommandManager.RequerySuggested -= value;
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                    throw ex;
                }
            }
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
