using System;
using System.Windows;
using System.Windows.Input;

namespace BrariVan.Common
{
    /// <summary>
    /// Defines a base to create a new implementation for <see cref="ICommand"/> using delegates.
    /// Basic support provided is default <see cref="DelegateCommand"/>, <see cref="DelegateCommand{T}"/>.
    /// </summary>
    public class DelegateCommandBase : ICommand
    {
        private readonly Action<object> _executeMethod;
        private readonly Func<object, bool> _canExecuteMethod;
        private readonly WeakHandlerList _handlerList = new WeakHandlerList();

        /// <summary>
        /// Initializes from <see cref="DelegateCommandBase"/>. New command instance cannot be created without providing valid execute and can execute method.
        /// </summary>
        /// <param name="executeMethod">The anonymous action to execute.</param>
        /// <param name="canExecuteMethod">The anonymous function which determines whether the command can be executed.</param>
        protected DelegateCommandBase(Action<object> executeMethod, Func<object, bool> canExecuteMethod)
        {
            // Both delegates are required. Derived classes pass wrappers here, so they also check
            // their own arguments.
            Guard.ArgumentIsNotNull(executeMethod, "executeMethod");
            Guard.ArgumentIsNotNull(canExecuteMethod, "canExecuteMethod");

            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        /// <inheritdoc/>
        public event EventHandler CanExecuteChanged
        {
            add { _handlerList.AddHandler(value); }
            remove { _handlerList.RemoveHandler(value); }
        }
        /// <summary>
        /// Raises the <see cref="ICommand.CanExecuteChanged"/>-event.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            OnCanExecuteChanged();
        }

        /// <summary>
        /// ICommand is implemented explicitly and routes to the protected methods. This lets
        /// derived classes expose typed public Execute and CanExecute overloads.
        /// </summary>
        void ICommand.Execute(object parameter)
        {
            Execute(parameter);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(parameter);
        }

        /// <summary>
        /// Raises the <see cref="CanExecuteChanged"/>-event.
        /// </summary>
        protected virtual void OnCanExecuteChanged()
        {
            // When an application dispatcher exists, handlers run later on the UI thread through
            // BeginInvoke, so RaiseCanExecuteChanged returns before they run and may be called
            // from any thread. Without an Application, e.g. in tests, they run at once on the
            // calling thread.
            var dispatcher = Application.Current != null ? Application.Current.Dispatcher : null;
            if (dispatcher != null)
            {
                dispatcher.BeginInvoke(new Action(RaiseCanExecuteEvent));
            }
            else
            {
                RaiseCanExecuteEvent();
            }
        }

        /// <summary>
        /// Executes the <see cref="CanExecuteChanged"/> event handler list.
        /// </summary>
        protected virtual void RaiseCanExecuteEvent()
        {
            _handlerList.RaiseEvent(this, EventArgs.Empty);
        }


        /// <summary>
        /// Try to execute the command.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        protected void Execute(object parameter)
        {
            _executeMethod(parameter);
        }

        /// <summary>
        /// Determines, whether the command can execute or not.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        /// <returns>True if the command can be executed, false otherwise.</returns>
        protected bool CanExecute(object parameter)
        {
            return _canExecuteMethod == null || _canExecuteMethod(parameter);
        }
    }
}
