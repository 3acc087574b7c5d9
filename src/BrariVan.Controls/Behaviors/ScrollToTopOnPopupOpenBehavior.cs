/*
 * Scrolls a ScrollViewer back to the top each time its enclosing Popup opens. The popup is found
 * once at attach time, and the handler is added only if one is found.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
    [ExcludeFromCodeCoverage]
    internal sealed class ScrollToTopOnPopupOpenBehavior : Behavior<System.Windows.Controls.ScrollViewer>
    {
        private Popup _popup;

        protected override void OnAttached()
        {
            base.OnAttached();
            if (ViewUtilities.TryFindParent(AssociatedObject, out _popup))
            {
                _popup.Opened += PopupOpened;
            }
        }

        protected override void OnDetaching()
        {
            // The null check covers the case where no popup was found when the behavior was
            // attached.
            if (_popup != null)
            {
                _popup.Opened -= PopupOpened;
            }

            base.OnDetaching();
        }

        private void PopupOpened(object sender, EventArgs e)
        {
            AssociatedObject.ScrollToTop();
        }
    }
}
