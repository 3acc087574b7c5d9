/*
 * Search box with auto-completion: text, popup flag, result collection and selected result, busy
 * flag and error message. PerformAutoCompleteSearch takes a query and returns nothing, while
 * ProcessSearchResult handles a chosen result asynchronously.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.SearchAutoComplete
{
    public interface ISearchBoxViewModel : INotifyPropertyChanged
    {
        bool AutoCompletePopupOpen { get; set; }
        SearchBoxResultViewModel SelectedBoxResult { get; set; }
        ObservableCollection<SearchBoxResultViewModel> SearchResult { get; }
        bool IsSearching { get; }
        bool HasErrorMessage { get; }
        string ErrorMessage { get; }
        string SearchText { get; set; }

        Task ProcessSearchResult(SearchBoxResultViewModel searchBoxResultViewModel);
        void PerformAutoCompleteSearch(string query);
    }
}
