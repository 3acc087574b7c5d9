/*
 * Favourite apps view model: a fixed-length array of placeholders, an Initialize step, and a drop
 * command, plus a search popup with its text, result collection, selected result, busy flag and
 * error message. It implements INotifyPropertyChanged so bindings can follow changes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using BrariVan.Toolbar.UI.Screens.MainWindow.SearchAutoComplete;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.FavoriteApps
{
    public interface IFavoriteAppsViewModel : INotifyPropertyChanged
    {
        FavoriteAppPlaceholderViewModel[] FavoriteAppPlaceholders { get; }
        void Initialize();
        ICommand DropCommand { get; }
        bool IsSearchPopupOpened { get; set; }
        string SearchText { get; set; }
        ObservableCollection<SearchBoxResultViewModel> SearchResult { get; }
        SearchBoxResultViewModel SelectedBoxResult { get; set; }
        string ErrorMessage { get; }
        bool IsSearching { get; }
        bool HasErrorMessage { get; }
    }
}
