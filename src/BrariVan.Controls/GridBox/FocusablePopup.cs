/*
 * Popup that moves keyboard focus to the next element in its content when it opens, and again
 * whenever focus leaves the popup while it stays open.
 */
using System.Windows.Input;

namespace BrariVan.Controls.GridBox
{
    public class FocusablePopup : System.Windows.Controls.Primitives.Popup
    {
        protected override void OnOpened(System.EventArgs e)
        {
            base.OnOpened(e);
            this.Child.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        protected override void OnLostKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);

            // Focus moving between elements inside the popup also raises this event; those moves
            // are left alone.
            if(IsKeyboardFocusWithin) return;
            if (IsOpen)
            {
                this.Child.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}
