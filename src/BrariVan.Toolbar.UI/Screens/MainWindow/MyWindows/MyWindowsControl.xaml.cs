/*
 * Code-behind for a user control that clears and focuses the search box when loaded, turns
 * mouse-wheel input on a scroll viewer into horizontal scrolling, and opens an item's context menu
 * from a button. The button handler climbs to an ancestor named "ButtonBorder" and opens that
 * ancestor's menu below the button. Both menu handlers copy the item's DataContext onto the menu,
 * because a WPF ContextMenu sits in its own popup tree and does not inherit the DataContext of the
 * element it belongs to.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrariVan.Controls;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.MyWindows
{
    /// <summary>
    /// Interaction logic for MyWindowsControl.xaml
    /// </summary>
    public partial class MyWindowsControl : UserControl
    {
        public MyWindowsControl()
        {
            InitializeComponent();

            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, EventArgs e)
        {
            SearchTerm.Text = "";
            SearchTerm.Focus();
        }

        private void WindowsScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer == null)
            {
                return;
            }

            // Only the sign of the wheel delta is used, so each event moves a fixed 90 units
            // whatever its size. For example, a delta of 120 (wheel away from the user) gives 90
            // less, which scrolls left. Marking the event handled stops the viewer's default
            // vertical scrolling.
            scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - Math.Sign(e.Delta) * 90.0);
            e.Handled = true;
        }

        private void MoreButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement frameworkElement &&
                ViewUtilities.TryFindParentByName<FrameworkElement>(frameworkElement, "ButtonBorder", out var parentBorder))
            {
                var menu = parentBorder.ContextMenu;
                if (menu != null)
                {
                    // The menu is given the clicked item's data, so its bindings and commands act
                    // on that item.
                    menu.DataContext = frameworkElement.DataContext;
                    menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    menu.PlacementTarget = frameworkElement;
                    menu.IsOpen = true;
                }
            }
        }

        private void ButtonBorder_OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (sender is FrameworkElement element && element.ContextMenu != null)
            {
                element.ContextMenu.DataContext = element.DataContext;
            }
        }
    }
}
