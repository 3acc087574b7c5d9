/*
 * A KeyDown event trigger that fires its actions and then runs Command with CommandParameter, only
 * for the configured key.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
    public class KeyPressTrigger : Microsoft.Xaml.Behaviors.EventTrigger
    {
        /// <summary>
        /// There is no default metadata, so an unset Key is Key.None.
        /// </summary>
        public static readonly DependencyProperty KeyProperty = DependencyProperty.Register("Key", typeof(Key), typeof(KeyPressTrigger));
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(KeyPressTrigger));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(KeyPressTrigger));

        /// <summary>
        /// Passes the name of UIElement.KeyDownEvent, so the base trigger listens for KeyDown on
        /// its source object.
        /// </summary>
        public KeyPressTrigger() : base(UIElement.KeyDownEvent.Name) { }

        public Key Key {
            get { return (Key)GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
        }

        public ICommand Command {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        protected override void OnEvent(EventArgs eventArgs) {
            // Other keys and non-key event args run neither the actions nor Command. A matching
            // key runs the actions and then executes a non-null Command without a CanExecute
            // check.
            if (eventArgs is KeyEventArgs eventArguments && eventArguments.Key == Key) {
                base.OnEvent(eventArguments);
                if (Command != null) {
                    Command.Execute(CommandParameter);
                }
            }
        }
    }
}
