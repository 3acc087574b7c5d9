/*
 * Holds the search box's bindable state and raises change notifications, skipping them when a
 * setter gets the value it already holds. Assigning SearchText calls the derived class's
 * PerformAutoCompleteSearch before the field is stored, so the search receives the new query while
 * SearchText still returns the old one. The ErrorMessage setter also notifies HasErrorMessage,
 * which has no field of its own.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.UI;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.SearchAutoComplete
{
    public abstract class SearchBoxViewModelBase : ViewModelBase, ISearchBoxViewModel
    {
        private bool _autoCompletePopupOpen;
        private SearchBoxResultViewModel _selectedBoxResult;
        /// <summary>
        /// Starts empty rather than null, so assigning an empty string at first is ignored and runs
        /// no search.
        /// </summary>
        private string _searchText = string.Empty;
        private ObservableCollection<SearchBoxResultViewModel> _searchResult;
        private bool _isSearching;
        private string _errorMessage;

        public abstract Task ProcessSearchResult(SearchBoxResultViewModel searchBoxResultViewModel);

        public abstract void PerformAutoCompleteSearch(string query);

        public bool AutoCompletePopupOpen
        {
            get { return _autoCompletePopupOpen; }

            set
            {
                if (value == _autoCompletePopupOpen) return;

                _autoCompletePopupOpen = value;
                OnPropertyChanged("AutoCompletePopupOpen");
            }
        }

        public SearchBoxResultViewModel SelectedBoxResult
        {
            get { return _selectedBoxResult; }

            set
            {
                if (Equals(value, _selectedBoxResult)) return;

                _selectedBoxResult = value;
                OnPropertyChanged("SelectedBoxResult");
            }
        }

        public ObservableCollection<SearchBoxResultViewModel> SearchResult
        {
            get { return _searchResult; }
            protected set
            {
                if (Equals(value, _searchResult)) return;

                _searchResult = value;
                OnPropertyChanged("SearchResult");
            }
        }

        public bool IsSearching
        {
            get { return _isSearching; }

            protected set
            {
                if (value == _isSearching) return;

                _isSearching = value;
                OnPropertyChanged("IsSearching");
            }
        }

        /// <summary>
        /// Computed from ErrorMessage and refreshed only through that property's setter, which
        /// raises this name too.
        /// </summary>
        public bool HasErrorMessage
        {
            get { return !string.IsNullOrWhiteSpace(ErrorMessage); }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            protected set
            {
                if (value == _errorMessage) return;
                _errorMessage = value;
                OnPropertyChanged("ErrorMessage");
                // Raised here because HasErrorMessage has no setter of its own to announce
                // changes.
                OnPropertyChanged("HasErrorMessage");
            }
        }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                if (value == _searchText) return;

                // The search runs first and the field is stored afterwards. An exception thrown by
                // the search leaves the old text and sends no notification.
                PerformAutoCompleteSearch(value);
                _searchText = value;
                OnPropertyChanged("SearchText");
            }
        }
    }
}
