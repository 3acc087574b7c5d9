using BrariVan.Toolbar.Foundation.UI.Windows;
using BrariVan.Toolbar.UI.Screens.MainWindow.FavoriteApps;
using BrariVan.Toolbar.UI.Screens.MainWindow.SearchAutoComplete;

namespace BrariVan.Toolbar.UI.Screens.MainWindow
{
    /// <summary>
    /// The toolbar's main window, built by MainWindowFactory with its view model as DataContext.
    /// </summary>
    public partial class MainWindow : ToolbarWindow, IMainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each state change goes to the view model's WindowStateCommand with this window, whose window-state stream
        /// reports it.
        /// </summary>
        private void MainWindow_OnStateChanged(object sender, System.EventArgs e)
        {
            ((IMainWindowViewModel)DataContext).WindowStateCommand.Execute(this);
        }

        /// <summary>
        /// A double-clicked hit of the favourites' app search becomes the favourite of the slot that opened the search.
        /// </summary>
        private async void FavoriteSearchResults_OnMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (FavoriteSearchResults.SelectedItem is SearchBoxResultViewModel result && FavoriteSearchResults.DataContext is FavoriteAppsViewModel favoriteApps)
            {
                await favoriteApps.ProcessSearchResult(result);
            }
        }
    }
}
