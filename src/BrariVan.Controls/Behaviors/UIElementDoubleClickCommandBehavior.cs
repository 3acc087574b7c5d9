/*
 * Runs the behavior's command when the associated element receives a left-button double click.
 */
using System.Windows;
using System.Windows.Input;

namespace BrariVan.Controls.Behaviors
{
    public sealed class UIElementDoubleClickCommandBehavior : CommandBehavior<UIElement>
    {
        #region Overrides

        protected override void OnAttached()
        {
            base.AssociatedObject.MouseLeftButtonDown += OnMouseDown;
        }

        protected override void OnDetaching()
        {
            base.AssociatedObject.MouseLeftButtonDown -= OnMouseDown;
        }

        #endregion Overrides

        #region Instance Methods

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the second click of a sequence matches: a third rapid click has ClickCount 3
            // and does not call the command again.
            if (e.ClickCount == 2)
            {
                CallCommand();
            }
        }

        #endregion Instance Methods
    }
}
