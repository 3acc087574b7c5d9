/*
 * Design-time model of the favorite apps strip that shows the designer five shortcut slots and a
 * filled search popup without touching any services. Every command and action here is a no-op, and
 * the settable properties are plain auto-properties that raise no change notifications. Search
 * state stays at its defaults, so no error text or busy state is shown.
 */
using System;
using BrariVan.Toolbar.Foundation.UI;
using System.Collections.ObjectModel;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.MyApps.App;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;
using BrariVan.Toolbar.UI.Screens.MainWindow.FavoriteApps;
using BrariVan.Toolbar.UI.Screens.MainWindow.SearchAutoComplete;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.DesignTime
{
    public class DesignFavoriteAppsViewModel : NotifyPropertyChanged, IFavoriteAppsViewModel
    {
        public DesignFavoriteAppsViewModel()
        {
            // The drop command has no CanExecute predicate and no work, so designer drag gestures
            // change nothing.
            DropCommand = new ActionCommand(() => { });

            // The position argument is discarded, so clicking an empty slot's add button in the
            // designer neither opens the popup nor starts a search.
            Action<int> addShortcutCommand = _ => { };
            // Five slots, the same count the runtime favorite apps view model builds, with slot 3
            // left without an icon so the empty-slot look is shown next to filled ones.
            FavoriteAppPlaceholders = new FavoriteAppPlaceholderViewModel[5]
            {
                new FavoriteAppPlaceholderViewModel(1, addShortcutCommand)
                {
                    // Only the first slot has its drop area highlighted, which previews the
                    // drag-over style.
                    AppIcon = new DesignAppIconViewModel("Fav app 1"),
                    HighlightDropArea = true
                },
                new FavoriteAppPlaceholderViewModel(2, addShortcutCommand)
                {
                    AppIcon = new DesignAppIconViewModel("Fav app 2")
                },
                new FavoriteAppPlaceholderViewModel(3, addShortcutCommand)
                {
                    AppIcon = null
                },
                new FavoriteAppPlaceholderViewModel(4, addShortcutCommand)
                {
                    AppIcon = new DesignAppIconViewModel("Fav app 4")
                },
                new FavoriteAppPlaceholderViewModel(5, addShortcutCommand)
                {
                    AppIcon = new DesignAppIconViewModel("Fav app 5")
                },

            };

            // Three results for the query "Foo", with the middle one on the gray default image, so
            // that both image styles and the matched-text display can be checked.
            SearchResult = new ObservableCollection<SearchBoxResultViewModel>()
            {
                new SearchBoxResultViewModel("Foo", new SearchItemDto()
                {
                    Name = "Foo Result 1",
                    AppImageViewModel = AppImageViewModel.Default
                }),
                new SearchBoxResultViewModel("Foo", new SearchItemDto()
                {
                    Name = "A Foo report",
                    AppImageViewModel = AppImageViewModel.DefaultGray
                }),
                new SearchBoxResultViewModel("Foo", new SearchItemDto()
                {
                    Name = "Some Foo",
                    AppImageViewModel = AppImageViewModel.Default
                })
            };
        }

        public FavoriteAppPlaceholderViewModel[] FavoriteAppPlaceholders { get; }

        public void Initialize() {}
        public ICommand DropCommand { get; }
        /// <summary>
        /// These setters raise no PropertyChanged and start no search, so editing the text or
        /// opening the popup in the designer has no effect beyond storing the value.
        /// </summary>
        public bool IsSearchPopupOpened { get; set; }
        public string SearchText { get; set; }
        public ObservableCollection<SearchBoxResultViewModel> SearchResult { get; }
        public SearchBoxResultViewModel SelectedBoxResult { get; set; }
        /// <summary>
        /// ErrorMessage is never assigned, so it stays null and HasErrorMessage is false;
        /// IsSearching likewise stays false.
        /// </summary>
        public string ErrorMessage { get; }
        public bool IsSearching { get; }
        public bool HasErrorMessage => !string.IsNullOrWhiteSpace(ErrorMessage);
    }
}
