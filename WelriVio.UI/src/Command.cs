/*
 * Wraps synchronous and task-returning methods alike as one Func<object, Task>, so Execute and
 * AwaitableExecute run both the same way; the factories do the wrapping and, in the typed forms,
 * cast the command parameter. CanExecute combines the IsEnabled switch with the optional check,
 * and changing IsEnabled raises both PropertyChanged and CanExecuteChanged so bound controls
 * update.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace WelriVio.UI
{
    /// <summary>
    /// An ICommand over a method. It can run only while IsEnabled is set and its own check, if
    /// any, allows it; AwaitableExecute lets callers wait for an asynchronous method.
    /// </summary>
    public class Command : ICommand, INotifyPropertyChanged
    {
        private readonly Func<object, Task> _execute;
        /// <summary>
        /// Null means only IsEnabled decides.
        /// </summary>
        private readonly Func<object, bool> _canExecute;
        private bool _isEnabled = true;

        /// <summary>
        /// Protected, so commands come from the factories or a subclass; a null execute throws.
        /// </summary>
        protected Command(Func<object, Task> execute, Func<object, bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnabled)));
                    RaiseCanExecuteChanged();
                }
            }
        }

        public static Command FromMethod(Action execute, Func<bool> canExecute = null)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            // The synchronous method runs to its end inside the lambda, which then returns an
            // already finished task.
            return new Command(_ => { execute(); return Task.CompletedTask; }, canExecute == null ? null : new Func<object, bool>(_ => canExecute()));
        }

        public static Command FromMethod<T>(Action<T> execute, Func<T, bool> canExecute = null)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            return new Command(x => { execute(Cast<T>(x)); return Task.CompletedTask; }, canExecute == null ? null : new Func<object, bool>(x => canExecute(Cast<T>(x))));
        }

        public static Command FromAsyncMethod(Func<Task> execute, Func<bool> canExecute = null)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            return new Command(_ => execute(), canExecute == null ? null : new Func<object, bool>(_ => canExecute()));
        }

        public static Command FromAsyncMethod<T>(Func<T, Task> execute, Func<T, bool> canExecute = null)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            return new Command(x => execute(Cast<T>(x)), canExecute == null ? null : new Func<object, bool>(x => canExecute(Cast<T>(x))));
        }

        public bool CanExecute(object parameter)
        {
            // E.g. IsEnabled true with a check returning false gives false; with IsEnabled false
            // the check is not called.
            return IsEnabled && (_canExecute == null || _canExecute(parameter));
        }

        /// <summary>
        /// ICommand.Execute returns void, so the task is awaited here and not handed back; callers
        /// that must wait use AwaitableExecute.
        /// </summary>
        public async void Execute(object parameter)
        {
            await AwaitableExecute(parameter);
        }

        /// <summary>
        /// Runs the method if the command can execute; otherwise completes at once.
        /// </summary>
        public Task AwaitableExecute(object parameter)
        {
            // The check is made again at run time, so a command that cannot execute does nothing
            // even when invoked directly.
            return CanExecute(parameter) ? _execute(parameter) : Task.CompletedTask;
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        private static T Cast<T>(object parameter)
        {
            // Null gives default(T), e.g. 0 for int; any other value is cast as is, so a parameter
            // of another type throws InvalidCastException.
            return parameter == null ? default : (T)parameter;
        }
    }
}
