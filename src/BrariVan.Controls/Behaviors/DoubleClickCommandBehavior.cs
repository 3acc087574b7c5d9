/*
 * Runs a bound command with its parameter when the attached control is double-clicked with the
 * left button; the handler is hooked on attach and removed on detach.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{

    public class DoubleClickCommandBehavior : Behavior<Control>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(DoubleClickCommandBehavior), new UIPropertyMetadata());

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(DoubleClickCommandBehavior), new UIPropertyMetadata());

        public ICommand Command {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        protected override void OnAttached() {
            AssociatedObject.MouseDoubleClick += InvokeDoubleClick;
        }

        protected override void OnDetaching() {
            AssociatedObject.MouseDoubleClick -= InvokeDoubleClick;
        }

        /// <summary>
        /// Can be overridden by derived behaviors. Double-clicks with other buttons are ignored.
        /// The command runs only when it is set and CanExecute returns true for the same parameter.
        /// The event is not marked handled, so other handlers still see it.
        /// </summary>
        protected virtual void InvokeDoubleClick(object sender, MouseButtonEventArgs e) {
            if (e.ChangedButton != MouseButton.Left) {
                return;
            }
            if (Command != null && Command.CanExecute(CommandParameter)) {
                Command.Execute(CommandParameter);
            }
        }
    }
}
