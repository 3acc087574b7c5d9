/*
 * ICommand implementations that wrap a delegate, with an optional predicate that enables them. A
 * null action is rejected at construction, and a missing predicate means the command is always
 * enabled.
 */
using System;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Common.Commands
{
    /// <summary>
    /// Runs an action; enabled while the optional predicate holds.
    /// </summary>
    public class ActionCommand : ICommand
    {
        private readonly Action _action;
        private readonly Func<bool> _canExecute;

        public ActionCommand(Action action, Func<bool> canExecute = null)
        {
            _action = action ?? throw new ArgumentNullException(nameof(action));
            _canExecute = canExecute;
        }

        /// <summary>
        /// Raised only by RaiseCanExecuteChanged, so owners must call it when the predicate's
        /// inputs change.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            _action();
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Typed variant. Its non-generic ICommand members convert the object parameter to T.
    /// </summary>
    public class ActionCommand<T> : ICommand<T>
    {
        private readonly Action<T> _action;
        private readonly Func<T, bool> _canExecute;

        public ActionCommand(Action<T> action, Func<T, bool> canExecute = null)
        {
            _action = action ?? throw new ArgumentNullException(nameof(action));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(T parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(T parameter)
        {
            _action(parameter);
        }

        bool ICommand.CanExecute(object parameter)
        {
            // A parameter that is not a T, including null, becomes default(T); for an int command,
            // a string parameter gives 0.
            return CanExecute(parameter is T value ? value : default(T));
        }

        void ICommand.Execute(object parameter)
        {
            Execute(parameter is T value ? value : default(T));
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
