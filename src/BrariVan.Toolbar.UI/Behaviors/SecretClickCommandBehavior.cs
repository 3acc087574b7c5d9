/*
 * Runs a bound command when the element receives a mouse press while the held keyboard modifiers
 * exactly equal a configured set, such as Ctrl+Shift. It then marks the press handled. Any mouse
 * button counts. With the default of no modifiers, a plain press triggers the command. Presses
 * with other modifiers, or with no command bound, pass through untouched and reach other handlers
 * as usual.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Toolbar.UI.Behaviors
{
    public class SecretClickCommandBehavior : Behavior<UIElement>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(SecretClickCommandBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(SecretClickCommandBehavior), new PropertyMetadata(null));

        /// <summary>
        /// Compared by equality, not containment: with Modifier set to Control, a Ctrl+Shift press
        /// does not match.
        /// </summary>
        public static readonly DependencyProperty ModifierProperty =
            DependencyProperty.Register("Modifier", typeof(ModifierKeys), typeof(SecretClickCommandBehavior), new PropertyMetadata(ModifierKeys.None));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public ModifierKeys Modifier
        {
            get { return (ModifierKeys)GetValue(ModifierProperty); }
            set { SetValue(ModifierProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.MouseDown += AssociatedObjectMouseDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.MouseDown -= AssociatedObjectMouseDown;
        }

        private void AssociatedObjectMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.Modifiers == Modifier && Command != null)
            {
                // The bound CommandParameter is passed both to CanExecute and to Execute.
                if (Command.CanExecute(CommandParameter))
                {
                    Command.Execute(CommandParameter);
                }

                // Marked handled even when CanExecute returned false, so a matching press never
                // reaches later handlers.
                e.Handled = true;
            }
        }
    }
}
