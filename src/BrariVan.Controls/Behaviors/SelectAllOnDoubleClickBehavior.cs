/*
 * Selects all text in a text box when it is double-clicked with the left button.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
    public class SelectAllOnDoubleClickBehavior : Behavior<TextBoxBase>
    {
        protected override void OnAttached()
        {
            // Despite its name, the handler is wired to MouseDoubleClick, not a button-down event.
            AssociatedObject.MouseDoubleClick += UIElementMouseLeftButtonDown;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.MouseDoubleClick -= UIElementMouseLeftButtonDown;
        }

        private static void UIElementMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double click made with only the right or middle button fails the LeftButton check
            // and changes nothing.
            if (sender is TextBoxBase control && e.LeftButton == MouseButtonState.Pressed)
            {
                control.SelectAll();
            }
        }
    }
}
