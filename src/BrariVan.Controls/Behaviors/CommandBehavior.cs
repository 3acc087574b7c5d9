using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
    /// <summary>
    /// An abstract behavior that allows developers the chance to separate concerns. In this instance I have moved the Command Behavior
    /// to an abstract class allowing modders/devs the chance to code completely differing behaviors while maintaining the same
    /// coding structure.
    /// </summary>
    public abstract class CommandBehavior<T> : Behavior<T> where T : DependencyObject
    {
        /// <summary>
        /// Changes to Command are routed to OnCommandChanged, so subclasses can hook or unhook the
        /// new command without watching the property themselves.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", 
            typeof(ICommand), typeof (CommandBehavior<T>), 
            new PropertyMetadata(CommandPropertyChanged));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", 
            typeof(object), typeof(CommandBehavior<T>));

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand) GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Runs the command only when one is set and CanExecute accepts the current parameter;
        /// returns whether it ran, so callers can tell a handled gesture from an ignored one.
        /// </summary>
        protected virtual bool CallCommand()
        {
            var cmd = Command;
            var cmdParm = CommandParameter;

            if (cmd != null && cmd.CanExecute(cmdParm))
            {
                cmd.Execute(cmdParm);
                return true;
            }

            return false;
        }

        protected virtual void OnCommandChanged(ICommand oldCommand, ICommand newCommand)
        {
        }

        /// <summary>
        /// The cast holds because the property is registered with this class as owner.
        /// </summary>
        private static void CommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CommandBehavior<T>) d).OnCommandChanged(((ICommand) e.OldValue), ((ICommand) e.NewValue));
        }
    }
}
