/*
 * Handles the apps panel's view events: it puts keyboard focus in the search box once that box is
 * visible, returns the apps list to the top whenever the control loads again, and opens an item's
 * context menu from its "more" button or a right-click. The list's ScrollViewer is found on the
 * first load and cached for the loads that follow. Both menu paths copy the clicked element's
 * DataContext onto the menu before it shows.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using BrariVan.Controls;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.MyApps2
{
    /// <summary>
    /// Interaction logic for MyApps2Control.xaml
    /// </summary>
    public partial class MyApps2Control
    {
        private ScrollViewer _appListScrollViewer;

        public MyApps2Control()
        {
            InitializeComponent();
            // The Loaded handler can run more than once; the scroll reset in it only happens on
            // the second and later runs.
            Loaded += MyApps2Control_Loaded;
        }

        private void MyApps2Control_Loaded(object sender, RoutedEventArgs e)
        {
            // If the box is not yet visible, focus waits for the IsVisibleChanged event. That
            // handler stays attached and runs on every later visibility change.
            if (SearchTerm.IsVisible)
                FocusSearch();
            else
                SearchTerm.IsVisibleChanged += SearchTerm_IsVisibleChanged;
            
            //Scroll to top for Apps list after scrolling through search results
            if (_appListScrollViewer == null) {
                // On the first load this only finds the ScrollViewer: the ListView template's
                // first visual child is a Decorator that wraps it. No scroll happens on that load.
                var border = VisualTreeHelper.GetChild(AppsListView, 0) as Decorator;
                _appListScrollViewer = border.Child as ScrollViewer;
            }
            else
                _appListScrollViewer.ScrollToHome();
        }

        private void SearchTerm_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FocusSearch();
        }
        
        private void FocusSearch()
        {
            // Skips Focus when the box already has keyboard focus.
            if (SearchTerm.IsKeyboardFocused)
                return;
            
            SearchTerm.Focus();
        }

        private void MoreButton_Click(object sender, RoutedEventArgs e)
        {
            var source = sender as FrameworkElement;
            // The menu belongs to the nearest ancestor named "LaunchButton", not to the clicked
            // button.
            if (source != null && source.TryFindParentByName("LaunchButton", out FrameworkElement parent))
            {
                var contextMenu = parent.ContextMenu;
                if (contextMenu != null) {
                    // A ContextMenu opens in its own popup tree and does not inherit DataContext,
                    // so the item's context is copied onto it.
                    contextMenu.DataContext = source.DataContext;
                    contextMenu.Placement = PlacementMode.Bottom;
                    // Anchoring the menu to the button places it below the button instead of at
                    // the mouse.
                    contextMenu.PlacementTarget = source;
                    contextMenu.IsOpen = true;
                }
            }
        }

        private void ButtonBorder_OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var source = sender as FrameworkElement;
            // A right-click opens the menu without going through MoreButton_Click, so the item's
            // context is copied here as well.
            if (source?.ContextMenu != null)
                source.ContextMenu.DataContext = source.DataContext;
        }
    }
}
