// Stand-in for the Microsoft.Xaml.Behaviors library: ActionCommand, a command that runs the action
// it was made with and can always execute.
using System;
using System.Windows.Input;

namespace Microsoft.Xaml.Behaviors.Core
{
    public sealed class ActionCommand : ICommand
    {
        private readonly Action action;
        private readonly Action<object> objectAction;

        public ActionCommand(Action action)
        {
            this.action = action;
        }

        public ActionCommand(Action<object> objectAction)
        {
            this.objectAction = objectAction;
        }

        event EventHandler ICommand.CanExecuteChanged
        {
            add { }
            remove { }
        }

        bool ICommand.CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            if (objectAction != null)
                objectAction(parameter);
            else
                action?.Invoke();
        }
    }
}
