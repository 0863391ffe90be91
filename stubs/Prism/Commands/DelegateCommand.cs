// Stand-in for Prism.Commands.DelegateCommand<T> (Prism library, not served): an ICommand that runs a delegate.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _executeMethod;

        public DelegateCommand(Action<T> executeMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // Always true in this stub, while Prism asks an optional canExecute delegate.
            return true;
        }

        public void Execute(object parameter)
        {
            _executeMethod(parameter == null ? default : (T)parameter);
        }
    }
}
