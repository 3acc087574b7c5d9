/*
 * Adapts plain delegates to WPF's ICommand so view models can expose methods as bindable commands.
 * The non-generic form ignores the command parameter, while the generic form casts it to T before
 * calling the delegates. Neither form raises CanExecuteChanged by itself: owners call
 * RaiseCanExecuteChanged when the state behind the predicate changes, so bound controls query
 * CanExecute again.
 */
using System;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.Login.UI
{
    public class ActionCommand : ICommand
    {
        private readonly Action _action;
        private readonly Func<bool> _canExecute;

        public ActionCommand(Action action) : this(action, null)
        {
        }

        public ActionCommand(Action action, Func<bool> canExecute = null)
        {
            Argument.RequireNotNull(action, "action");
            _action = action;
            _canExecute = canExecute;
        }

        public void Execute(object parameter)
        {
            _action();
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate the command is always enabled.
            return _canExecute == null || _canExecute();
        }

        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
    
    public class ActionCommand<T> : ICommand
    {
        private readonly Action<T> _action;
        private readonly Func<T, bool> _canExecute;

        public ActionCommand(Action<T> action) : this(action, null)
        {
        }

        public ActionCommand(Action<T> action, Func<T, bool> canExecute = null)
        {
            Argument.RequireNotNull(action, "action");
            _action = action;
            _canExecute = canExecute;
        }

        public void Execute(object parameter)
        {
            // A parameter that is not a T makes this cast throw, and a null parameter cannot be
            // cast when T is a value type.
            _action((T)parameter);
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute((T)parameter);
        }

        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Execute(T arg)
        {
            // The typed overloads route through the object overloads, so direct calls get the same
            // cast and predicate handling as bound calls.
            Execute((object)arg);
        }

        public bool CanExecute(T arg)
        {
            return CanExecute((object)arg);
        }
    }
}
