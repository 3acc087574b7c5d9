/*
 * This is the code-behind for the layouts panel. It clears and focuses the search box whenever the
 * control loads, turns the mouse wheel over the item strip into horizontal scrolling, and opens an
 * item's context menu from its "more" button. Both menu paths copy the item's DataContext onto the
 * ContextMenu, because a WPF ContextMenu lives outside the element's visual tree and does not
 * inherit it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrariVan.Controls;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Layouts
{
    public partial class LayoutsControl
    {
        public LayoutsControl()
        {
            InitializeComponent();
            // Loaded can fire each time the control re-enters the visual tree, so the search box
            // is reset on every showing.
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, EventArgs e)
        {
            SearchTerm.Text = "";
            SearchTerm.Focus();
        }

        private void ItemsScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var itemsScrollViewer = sender as ScrollViewer;
            if (itemsScrollViewer == null) return;
            // Example: a wheel-up notch (Delta +120) gives Sign 1, so the offset drops by 90. Any
            // wheel step moves exactly 90 regardless of its magnitude.
            itemsScrollViewer.ScrollToHorizontalOffset(itemsScrollViewer.HorizontalOffset -
                                                       Math.Sign(e.Delta)*90);
            // Marking the event handled stops the ScrollViewer from also doing its default
            // vertical scroll.
            e.Handled = true;
        }

        private void MoreButton_Click(object sender, RoutedEventArgs e)
        {
            var moreButton = sender as FrameworkElement;

            FrameworkElement borderItem;
            // If the lookup for the element named ButtonBorder fails, or that element has no
            // ContextMenu, the click does nothing.
            if (moreButton != null && moreButton.TryFindParentByName("ButtonBorder", out borderItem))
            {
                var cm = borderItem.ContextMenu;
                if (cm != null)
                {
                    cm.DataContext = moreButton.DataContext;
                    cm.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    cm.PlacementTarget = moreButton;
                    cm.IsOpen = true;
                }
            }
            
        }

        private void ButtonBorder_OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var buttonBorder = sender as FrameworkElement;

            if (buttonBorder?.ContextMenu == null)
                return;

            buttonBorder.ContextMenu.DataContext = buttonBorder.DataContext;
        }
    }
}
