/*
 * Command that wraps an asynchronous delegate taking a typed parameter. Object parameters that are
 * not a T become default(T). A missing predicate means the command is always enabled.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Common.Commands
{
    /// <summary>
    /// Runs an asynchronous action; ExecuteAsync lets the caller await it, Execute (from a binding)
    /// starts it and lets a failure surface on the calling context.
    /// </summary>
    public class AwaitableActionCommand<T> : IAsyncCommand<T>
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public AwaitableActionCommand(Func<T, Task> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(T parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public Task ExecuteAsync(T parameter)
        {
            return _execute(parameter);
        }

        public Task ExecuteAsync(object parameter)
        {
            return ExecuteAsync(parameter is T value ? value : default(T));
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(parameter is T value ? value : default(T));
        }

        /// <summary>
        /// async void: nothing awaits this task, so a failure is rethrown on the calling context.
        /// </summary>
        async void ICommand.Execute(object parameter)
        {
            await ExecuteAsync(parameter is T value ? value : default(T));
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Adapts parameterless delegates by ignoring the parameter. A null predicate stays null, so
    /// the command is always enabled.
    /// </summary>
    public class AwaitableActionCommand : AwaitableActionCommand<object>
    {
        public AwaitableActionCommand(Func<Task> execute, Func<bool> canExecute = null)
            : base(o => execute(), canExecute == null ? (Func<object, bool>)null : o => canExecute())
        {
        }
    }
}
