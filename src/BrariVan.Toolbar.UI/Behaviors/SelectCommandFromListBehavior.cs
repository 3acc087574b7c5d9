/*
 * Runs a bound async command when the element is clicked, passing the current keyboard modifiers
 * as the command parameter so the command can act differently, for example on a Ctrl+click. Menu
 * items are hooked through Click and all other elements through MouseDown. One handler taking
 * RoutedEventArgs serves both events.
 */
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BrariVan.Toolbar.UI.Behaviors
{
    public class SelectCommandFromListBehavior : Behavior<UIElement>
    {
        public static readonly DependencyProperty CommandProperty =
          DependencyProperty.Register("Command", typeof(IAsyncCommand), typeof(SelectCommandFromListBehavior), new PropertyMetadata(null));

        public IAsyncCommand Command
        {
            get { return (IAsyncCommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void OnAttached()
        {
            // A menu item is wired to Click only, so its MouseDown is left alone; OnDetaching
            // repeats the same type test to unhook the matching event.
            var menuItem = AssociatedObject as MenuItem;
            if (menuItem != null)
            {
                menuItem.Click += AssociatedObjectMouseDown;
                return;
            }

            AssociatedObject.MouseDown += AssociatedObjectMouseDown;
        }

        protected override void OnDetaching()
        {
            var menuItem = AssociatedObject as MenuItem;
            if (menuItem != null)
            {
                menuItem.Click -= AssociatedObjectMouseDown;
                return;
            }

            AssociatedObject.MouseDown -= AssociatedObjectMouseDown;
        }

        /// <summary>
        /// The handler is async void because event handlers must return void; the event is marked
        /// handled before the first await, while routing is still under way.
        /// </summary>
        private async void AssociatedObjectMouseDown(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            // The modifiers are read at click time and given both to CanExecute and to
            // ExecuteAsync.
            if (Command.CanExecute(Keyboard.Modifiers))
            {
                await Command.ExecuteAsync(Keyboard.Modifiers);
            }
        }
    }
}
