/*
 * Routes keyboard and mouse input from the search text box and its autocomplete list to the view
 * model bound as DataContext. Enter runs the full search when the popup is open and the list is
 * visible; otherwise it starts an autocomplete lookup. Escape closes the popup and clears the
 * text. Up and Down open the popup or move the list selection with wrap-around. Clicking an item
 * passes its result view model to ProcessSearchResult, and focus changes queue either an
 * autocomplete refresh or a text reset on the dispatcher.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.UI.Common;
using System.Windows.Controls;
using BrariVan.Toolbar.UI.Screens.MainWindow;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.SearchAutoComplete
{
    /// <summary>
    /// Interaction logic for SearchBox.xaml
    /// </summary>
    public partial class SearchBox
    {
        public SearchBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casts on every access, so each handler assumes DataContext is a SearchBoxViewModel.
        /// </summary>
        SearchBoxViewModel ViewModel => (SearchBoxViewModel) DataContext;

        private async void SearchBox_OnKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                if (ViewModel.AutoCompletePopupOpen &&
                    AutoCompleteResults.IsVisible)
                    await ViewModel.PerformSearch();
                else
                    ViewModel.PerformAutoCompleteSearch(ViewModel.SearchText);
                e.Handled = true;
            }

            if (e.Key == Key.Escape)
            {
                // Escape moves focus back only when the popup is already closed, so the first
                // Escape with the popup open just closes it and clears the text.
                if (ViewModel.AutoCompletePopupOpen == false)
                    SearchTextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                ViewModel.AutoCompletePopupOpen = false;
                ViewModel.SearchText = string.Empty;
                e.Handled = true;
            }

            if (e.Key == Key.Up)
            {
                // If the popup is closed while there are results and text, Up opens it on the last
                // item; otherwise it steps back only when an item is selected.
                if (ViewModel.SearchResult.Any() && 
                    !string.IsNullOrEmpty(ViewModel.SearchText) &&
                    ViewModel.AutoCompletePopupOpen == false
                    )
                {
                    ViewModel.AutoCompletePopupOpen = true;
                    AutoCompleteResults.SelectedIndex = AutoCompleteResults.Items.Count - 1;
                }
                else if (AutoCompleteResults.SelectedIndex != -1)
                {
                    var index = AutoCompleteResults.SelectedIndex - 1;
                    // Wraps to the end: with 5 items and index 0 selected, -1 becomes 4.
                    if (index < 0) index += AutoCompleteResults.Items.Count;
                    AutoCompleteResults.SelectedIndex = index;
                }
                e.Handled = true;
            }
            if (e.Key == Key.Down)
            {
                if (ViewModel.SearchResult.Any() && 
                    !string.IsNullOrEmpty(ViewModel.SearchText) &&
                    ViewModel.AutoCompletePopupOpen == false
                    )
                {
                    ViewModel.AutoCompletePopupOpen = true;
                    AutoCompleteResults.SelectedIndex = 0;
                }
                else
                {
                    var index = AutoCompleteResults.SelectedIndex + 1;
                    // Wraps to the start: with 5 items and index 4 selected, 5 becomes 0; with
                    // nothing selected, -1 steps to 0.
                    if (index >= AutoCompleteResults.Items.Count) index -= AutoCompleteResults.Items.Count;
                    AutoCompleteResults.SelectedIndex = index;
                }
                e.Handled = true;
            }
        }

        private async void ListBoxItemPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var obj = (ListBoxItem) sender;
            await ViewModel.ProcessSearchResult((SearchBoxResultViewModel) obj.DataContext);
        }

        private void AutoCompleteResultsOnKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Marks arrow key-ups on the list as handled, so handlers further along the route,
            // which skip handled events by default, do not act on them again.
            if (e.Key == Key.Up || e.Key == Key.Down)
                e.Handled = true;
        }

        private void SearchTextBox_OnGotKeyboardFocus(object sender, RoutedEventArgs e)
        {
            // With text present, the lookup is queued on the dispatcher so it runs after the focus
            // event has been processed.
            if (!string.IsNullOrEmpty(ViewModel.SearchText))
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ViewModel.PerformAutoCompleteSearch(ViewModel.SearchText);
                }));
        }

        private void SearchTextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Clearing is queued rather than done at once, so it happens after the current focus
            // change has finished.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ViewModel.SearchText = string.Empty;
            }));
        }
    }
}
