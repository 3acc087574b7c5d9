/*
 * Selects all text whenever the text box gains keyboard focus, and makes sure a first mouse click
 * does not undo that selection.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
    public sealed class SelectAllTextOnFocusBehavior : Behavior<TextBoxBase>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.GotKeyboardFocus += AssociatedObjectGotKeyboardFocus;
            AssociatedObject.PreviewMouseDown += AssociatedObjectPreviewMouseDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.GotKeyboardFocus -= AssociatedObjectGotKeyboardFocus;
            AssociatedObject.PreviewMouseDown -= AssociatedObjectPreviewMouseDown;
        }

        private void AssociatedObjectPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The first click on an unfocused box only gives it focus; marking the event handled
            // stops it from placing the caret and clearing the selection. Clicks made while it is
            // focused pass through unchanged.
            if (!AssociatedObject.IsKeyboardFocusWithin)
            {
                AssociatedObject.Focus();
                e.Handled = true;
            }
        }

        private void AssociatedObjectGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // This runs on every keyboard focus gain, including by Tab, not only for mouse clicks.
            AssociatedObject.SelectAll();
        }
    }
}
