/*
 * Opens a chosen Popup while a PasswordBox has keyboard focus and closes it when focus leaves.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Toolbar.Foundation.UI.Behaviors
{
    public class PopupShowOnFocusBehavior : Behavior<PasswordBox>
    {
        /// <summary>
        /// The popup to show, settable by binding since it is a dependency property; while it is
        /// null, focus changes do nothing.
        /// </summary>
        public Popup Popup
        {
            get { return (Popup) GetValue(PopupProperty); }
            set { SetValue(PopupProperty, value); }
        }

        public static readonly DependencyProperty PopupProperty =
            DependencyProperty.Register("Popup", typeof (Popup), typeof (PopupShowOnFocusBehavior), new PropertyMetadata(null));

        protected override void OnAttached()
        {
            // Handlers are added on attach and removed on detach, so a detached behavior no longer
            // opens or closes the popup.
            AssociatedObject.GotKeyboardFocus += OnGotKeyboardFocus;
            AssociatedObject.LostKeyboardFocus += OnLostKeyboardFocus;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.GotKeyboardFocus -= OnGotKeyboardFocus;
            AssociatedObject.LostKeyboardFocus -= OnLostKeyboardFocus;
        }

        private void OnGotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            if (Popup != null)
                Popup.IsOpen = true;
        }

        private void OnLostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            if (Popup != null)
                Popup.IsOpen = false;
        }
    }
}
