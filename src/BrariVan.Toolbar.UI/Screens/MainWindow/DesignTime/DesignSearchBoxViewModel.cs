/*
 * Design-time search box that shows three canned results for the query "Foo" and ignores any
 * search or selection.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;
using BrariVan.Toolbar.UI.Screens.MainWindow.SearchAutoComplete;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.DesignTime
{
    [ManualRegistration]
    public class DesignSearchBoxViewModel : SearchBoxViewModelBase
    {
        public DesignSearchBoxViewModel()
        {
            // Two results use the default image and one uses the gray variant, so both looks
            // appear in the preview.
            SearchResult = new ObservableCollection<SearchBoxResultViewModel>
            {
                new SearchBoxResultViewModel("Foo", new SearchItemDto { Name = "Foo Result 1", AppImageViewModel = AppImageViewModel.Default}),
                new SearchBoxResultViewModel("Foo", new SearchItemDto { Name = "A Foo report", AppImageViewModel = AppImageViewModel.DefaultGray}),
                new SearchBoxResultViewModel("Foo", new SearchItemDto { Name = "Some Foo", AppImageViewModel = AppImageViewModel.Default })
            };
        }

        /// <summary>
        /// Selecting a result completes immediately without acting on it.
        /// </summary>
        public override Task ProcessSearchResult(SearchBoxResultViewModel searchBoxResultViewModel)
        {
            return TaskHelper.CompletedTask;
        }

        /// <summary>
        /// Typing triggers no search, so the canned list above never changes.
        /// </summary>
        public override void PerformAutoCompleteSearch(string query)
        {
        }
    }
}
