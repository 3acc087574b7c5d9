using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    /// <summary>
    /// Used on login form to execute connected action.
    /// </summary>
    internal class LoginViewButtonAction : ILoginViewButtonAction
    {
        /// <summary>
        /// The public constructors share this one, and each sets exactly one kind of ActionCommand.
        /// </summary>
        private LoginViewButtonAction(
            ImageSource icon, 
            string text, 
            string automationId)
        {
            Icon = icon;
            Text = text;
            AutomationId = automationId;
        }

        public LoginViewButtonAction(
            ImageSource icon, 
            string text, 
            string automationId, Action action) : 
            this(icon, text, automationId)
        {
            // A synchronous action is wrapped in an ActionCommand.
            ActionCommand = new ActionCommand(action);
        }

        public LoginViewButtonAction(
            ImageSource icon, 
            string text, 
            string automationId, 
            Func<Task> action) : this(icon, text, automationId)
        {
            // A Task-returning action goes into AwaitableActionCommand, so the work runs as an
            // awaited command.
            ActionCommand = new AwaitableActionCommand(action);
        }

        /// <summary>
        /// Icon of the action's button.
        /// </summary>
        public ImageSource Icon { get; }

        /// <summary>
        /// The button's text.
        /// </summary>
        public string Text { get; }

        /// <summary>
        /// The command that executes connected action.
        /// </summary>
        public ICommand ActionCommand { get; }
        
        /// <inheritdoc />
        public string AutomationId { get; }
    }
}
