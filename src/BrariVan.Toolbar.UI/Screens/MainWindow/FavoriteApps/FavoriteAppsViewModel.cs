/*
 * Backs the five favorite app shortcut slots in the main window and the search popup used to fill
 * them. Initialize loads the cached favorites into the slots and re-runs that load on every cache
 * update. A slot is filled in one of two ways. Dropping an app icon, or another slot's icon, onto
 * a slot goes through CanDrop and Drop. The other way is a slot's add action, which remembers the
 * slot index and opens the popup, where typed text drives PerformAutoCompleteSearch and a chosen
 * result goes through ProcessSearchResult. Both paths end in AddToShortcuts, which moves the app
 * in the cache and clears every drop highlight.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.UI;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.MyApps;
using BrariVan.Toolbar.Foundation.UI.MyApps.App;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using BrariVan.Toolbar.UI.Behaviors.DragDrop;
using BrariVan.Toolbar.UI.Screens.MainWindow.SearchAutoComplete;
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.FavoriteApps
{
    [ManualRegistration]
    internal class FavoriteAppsViewModel : ViewModelBase, IFavoriteAppsViewModel
    {
        private static readonly global::Common.Logging.ILog Log = global::Common.Logging.LogManager.GetLogger<FavoriteAppsViewModel>();
        /// <summary>
        /// Slots are numbered from 1 up to this count, and that number is matched against each
        /// favorite app's Position.
        /// </summary>
        private const int FavoritePlaceholdersCount = 5;
        private readonly IAppsCache _appsCache;
        private readonly IAppIconViewModelFactory _appIconViewModelFactory;
        private readonly Func<IUserMessageService> _userMessageServiceFactory;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        private readonly IAppSearch _appSearch;
        private readonly IMyAppsService _myAppsService;
        private readonly string _errorOccurredErrorMessage = "An error occurred while performing your search";
        private bool _isSearchPopupOpened;
        /// <summary>
        /// Starts empty rather than null because a slot's add action passes this field straight to
        /// PerformAutoCompleteSearch.
        /// </summary>
        private string _searchText = string.Empty;
        /// <summary>
        /// Raised by each autocomplete run and by ProcessSearchResult; a run whose captured value
        /// no longer equals this field drops its results.
        /// </summary>
        private int _autoCompleteSequence;
        /// <summary>
        /// Null until a slot's add action runs; after that, search results are added to the last
        /// slot that opened the popup.
        /// </summary>
        private int? _currentShortcutIndex;
        private string _errorMessage;
        private bool _isSearching;
        private ObservableCollection<SearchBoxResultViewModel> _searchResult;
        private SearchBoxResultViewModel _selectedBoxResult;

        public FavoriteAppsViewModel(IAppsCache appsCache,
            IAppIconViewModelFactory appIconViewModelFactory,
            Func<IUserMessageService> userMessageServiceFactory,
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient,
            IAppSearch appSearch,
            IMyAppsService myAppsService)
        {
            _appsCache = appsCache;
            _appIconViewModelFactory = appIconViewModelFactory;
            _userMessageServiceFactory = userMessageServiceFactory;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            _appSearch = appSearch;
            _myAppsService = myAppsService;

            // CanDrop also sets the highlight of the hovered slot, so the command's CanExecute
            // check is what drives the drag-over visuals.
            DropCommand = new AwaitableActionCommand<DropInfo>(Drop, CanDrop);
            SearchResult = new ObservableCollection<SearchBoxResultViewModel>();

            // Shared by all slots, each of which passes its own position: it records that slot as
            // the target, opens the popup and searches with the current text, which is empty after
            // the popup was last closed.
            Action<int> addShortcutCommand = position =>
            {
                _currentShortcutIndex = position;
                IsSearchPopupOpened = true;
                PerformAutoCompleteSearch(_searchText);
            };
            // Range(1, 5) yields positions 1 to 5, matching the 1-based Position values used in
            // the join in UpdateFavoriteAppsInPlaceholders.
            FavoriteAppPlaceholders = Enumerable.Range(1, FavoritePlaceholdersCount)
                .Select(i => new FavoriteAppPlaceholderViewModel(i, addShortcutCommand))
                .ToArray();
        }

        public FavoriteAppPlaceholderViewModel[] FavoriteAppPlaceholders { get; }
        public ICommand DropCommand { get; }

        public bool IsSearchPopupOpened
        {
            get { return _isSearchPopupOpened; }
            set
            {
                if (value == _isSearchPopupOpened)
                {
                    return;
                }

                _isSearchPopupOpened = value;
                // Closing the popup resets the search text through the field, not the SearchText
                // setter, so no new autocomplete search runs; the notification still refreshes the
                // bound text box.
                if (!_isSearchPopupOpened)
                {
                    _searchText = string.Empty;
                    OnPropertyChanged(nameof(SearchText));
                }

                OnPropertyChanged(nameof(IsSearchPopupOpened));
            }
        }

        /// <summary>
        /// Gets or sets the search text
        /// </summary>
        public string SearchText
        {
            get
            {
                return _searchText;
            }

            set
            {
                if (value == _searchText)
                {
                    return;
                }

                _searchText = value;
                OnPropertyChanged(nameof(SearchText));
                // Every real change of the text runs a new autocomplete search at once, on the
                // caller's thread, before the setter returns.
                PerformAutoCompleteSearch(value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether search results has an error message 
        /// </summary>
        public bool HasErrorMessage => !string.IsNullOrWhiteSpace(ErrorMessage);

        /// <summary>
        /// Gets the error message, if any, that occurred during the search
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }

            protected set
            {
                if (value == _errorMessage)
                {
                    return;
                }

                _errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
                // HasErrorMessage is derived from ErrorMessage, so both notifications are raised
                // together.
                OnPropertyChanged(nameof(HasErrorMessage));
            }
        }

        /// <summary>
        /// Gets a value indicating whether the search auto complete is occurring
        /// </summary>
        public bool IsSearching
        {
            get
            {
                return _isSearching;
            }

            protected set
            {
                if (value == _isSearching)
                {
                    return;
                }

                _isSearching = value;
                OnPropertyChanged(nameof(IsSearching));
            }
        }

        /// <summary>
        /// Gets the search results for the auto complete, if any
        /// </summary>
        public ObservableCollection<SearchBoxResultViewModel> SearchResult
        {
            get
            {
                return _searchResult;
            }

            protected set
            {
                if (Equals(value, _searchResult))
                {
                    return;
                }

                _searchResult = value;
                OnPropertyChanged(nameof(SearchResult));
            }
        }

        public SearchBoxResultViewModel SelectedBoxResult
        {
            get
            {
                return _selectedBoxResult;
            }

            set
            {
                if (Equals(value, _selectedBoxResult))
                {
                    return;
                }

                _selectedBoxResult = value;
                OnPropertyChanged(nameof(SelectedBoxResult));
            }
        }

        /// <summary>
        /// Refresh runs once before subscribing, so the slots show the current cache contents even
        /// if no update event ever fires.
        /// </summary>
        public void Initialize()
        {
            Refresh();
            _appsCache.Updated += OnAppsChanged;
        }

        private void OnAppsChanged()
        {
            // The cache update event is not awaited here; Refresh is run through RunInMainContext,
            // and any failure of that task is logged with this message instead of escaping the
            // handler.
            TaskHelper.IgnoreAwait(
                TaskHelper.RunInMainContext(Refresh),
                Log,
                "An exception while refreshing favorite apps."
            );
        }

        private void Refresh()
        {
            // The icon view models are built into an array before the slots are touched, so the
            // old icons are only disposed once the new ones exist.
            var favoriteApps = _appsCache.FavoriteApps
                .Select(x => _appIconViewModelFactory.Create(x,
                    new AppIconContext(
                        LaunchReferrer.Favourites,
                        FeatureCategories.FavoritesApps,
                        null)))
                .ToArray();

            UpdateFavoriteAppsInPlaceholders(favoriteApps);
        }

        private void UpdateFavoriteAppsInPlaceholders(IEnumerable<IAppIconViewModel> favoriteApps)
        {
            foreach (var favoritePlaceholder in FavoriteAppPlaceholders)
            {
                // Each slot's current icon is disposed before replacement, since every Refresh
                // creates new icon view models through the factory.
                favoritePlaceholder.AppIcon?.Dispose();
            }

            // Slots are paired with apps by equal Position in a left join, so every slot is
            // visited. An app whose position is outside 1 to 5 has no slot and is not shown. For
            // example, apps at positions 2 and 4 fill slots 2 and 4, and slots 1, 3 and 5 are
            // paired with no app.
            FavoriteAppPlaceholders
                .LeftJoin(favoriteApps, x => x.Position, y => y.Position, (placeholder, app) => new { placeholder, app })
                .ForEach(x => x.placeholder.AppIcon = x.app);
        }

        private bool CanDrop(DropInfo dropInfo)
        {
            // The dragged app may come from an app icon or from another slot, so dragging between
            // slots also counts as a valid drop.
            var canDrop = TryExtractModels(dropInfo, out var appIcon, out var placeholder);

            if (canDrop)
            {
                // Only the hovered slot stays highlighted; every other slot's highlight is cleared
                // so at most one drop area is lit at a time.
                FavoriteAppPlaceholders.Where(x => x != placeholder)
                    .ForEach(x => x.HighlightDropArea = false);
                placeholder!.HighlightDropArea = true;
            }
            else
            {
                FavoriteAppPlaceholders
                    .ForEach(x => x.HighlightDropArea = false);
            }

            return canDrop;
        }

        private async Task AddApplicationToShortcuts(SearchItemDto item)
        {
            // Without a recorded slot there is nowhere to put the chosen app, so the user gets the
            // same error message as for a failed add.
            if (!_currentShortcutIndex.HasValue)
            {
                await _userMessageServiceFactory().Show(UserMessageType.ErrorOnAddAppToFavorites);
                return;
            }

            _autopushAnalyticServiceClient.EnqueueEventPublish(
                FeatureUsageEvent.Create(
                    FeatureCategories.FavoritesApps,
                    "Add to Shortcuts",
                    "Application",
                    item.AppKey
                )
            );
            // The analytics event is queued before the cache is changed, so it is recorded even if
            // AddToShortcuts then fails.
            await AddToShortcuts(_currentShortcutIndex.Value, item.AppKey, item.Name, "search");
        }

        private async Task Drop(DropInfo dropInfo)
        {
            if (TryExtractModels(dropInfo, out var appIcon, out var placeholder))
            {
                _autopushAnalyticServiceClient.EnqueueEventPublish(
                    FeatureUsageEvent.Create(
                        FeatureCategories.FavoritesApps,
                        "Drop to Shortcuts",
                        "Application",
                        appIcon!.App.AppKey
                    )
                );
                // The slot's own Position is the target, so dropping an icon onto slot 3 moves
                // that app to position 3 in the cache.
                await AddToShortcuts(placeholder!.Position, appIcon.App.AppKey, appIcon.Name, "drag and drop");
            }
            else
            {
                // An invalid drop still clears every highlight that CanDrop may have left on.
                FavoriteAppPlaceholders
                    .ForEach(x => x.HighlightDropArea = false);
            }
        }

        private async Task AddToShortcuts(int position, string appKey, string name, string source)
        {
            var failed = false;
            try
            {
                Log.Debug($"User added app '{name}' to the 'favorite apps[{position}]' area from {source}.");
                var app = _appsCache.GetAppOrNull(appKey);
                // An app missing from the cache counts as not visible, so it is also sent to
                // MyApps.
                var isVisibleInMyApps = app?.IsVisibleInMyApps ?? false;
                if (!isVisibleInMyApps)
                {
                    // The MyApps add is started but not awaited; its failure is only logged and
                    // does not stop the position change below.
                    _myAppsService.AddOrRemoveFromMyApps(appKey, true).
                        IgnoreAwait(Log, $"Failed to add '{appKey}' to MyApps during shortcut creation");
                }

                // Changing the position in the cache is what updates the slots: the cache's
                // Updated event leads back to Refresh through OnAppsChanged.
                _appsCache.ChangePosition(appKey, position);
            }
            catch (Exception ex)
            {
                Log.Error($"Exception while adding app to favorites from {source}.", ex);
                _autopushAnalyticServiceClient.EnqueueEventPublish(
                    FeatureFailureEvent.Create(
                        FeatureCategories.Apps,
                        "Add",
                        appKey,
                        ex.ToString()));
                failed = true;
            }

            // The error message is shown only after the catch block ends, and highlights are then
            // cleared whether or not the add failed.
            if (failed)
            {
                await _userMessageServiceFactory().Show(UserMessageType.ErrorOnAddAppToFavorites);
            }

            FavoriteAppPlaceholders
                .ForEach(x => x.HighlightDropArea = false);
        }

        private static bool TryExtractModels(DropInfo dropInfo, out IAppIconViewModel? appIcon, out FavoriteAppPlaceholderViewModel? placeholder)
        {
            // The drop target must itself be a slot; any other target item makes the drop invalid.
            placeholder = dropInfo.DropTargetItem as FavoriteAppPlaceholderViewModel;
            appIcon = dropInfo.DragSourceItem as IAppIconViewModel;
            if (appIcon == null)
            {
                var favorite = dropInfo.DragSourceItem as FavoriteAppPlaceholderViewModel;
                if (favorite != null)
                {
                    // A slot dragged as the source gives its own icon, and an empty slot gives
                    // null, which makes the drop invalid.
                    appIcon = favorite.AppIcon;
                }
            }

            return placeholder != null && appIcon != null;
        }

        /// <summary>
        /// Perform an auto complete search for the specified query
        /// </summary>
        /// <param name="query">Query string</param>
        public void PerformAutoCompleteSearch(string query)
        {
            // The query is passed to Argument.RequireNotNull before any search state is reset.
            Argument.RequireNotNull(query, nameof(query));

            ErrorMessage = null;
            // The previous results, error and selection are cleared first, so nothing from an
            // older query stays visible while the new one runs.
            SearchResult.Clear();
            SelectedBoxResult = null;
            // Each run takes a new sequence value. If the counter has already moved on, a newer
            // run or ProcessSearchResult has taken over and this run stops without searching.
            var sequence = Interlocked.Increment(ref _autoCompleteSequence);
            if (SequenceChanged(sequence))
            {
                return;
            }

            IsSearching = true;
            SearchItemDto[] results;
            try
            {
                // At most 10 results are requested; a failing search is shown as the generic error
                // text rather than passed to the caller.
                results = _appSearch.Search(query, 10, true);
            }
            catch (Exception ex)
            {
                Log.Warn("An error occurred while performing auto completion search", ex);
                ErrorMessage = _errorOccurredErrorMessage;
                IsSearching = false;
                return;
            }

            // The sequence is checked again after the search, so results for an outdated query are
            // never added. For example, if ProcessSearchResult raises the counter from 4 to 5
            // while this run is searching with 4, the results are dropped.
            if (SequenceChanged(sequence))
            {
                return;
            }

            // An empty result set becomes a "No Search Results" message instead of an empty popup
            // list.
            if (!results.Any())
            {
                ErrorMessage = "No Search Results";
                IsSearching = false;
                return;
            }

            foreach (var item in results)
            {
                SearchResult.Add(new SearchBoxResultViewModel(query, item));
            }

            // The first result is preselected, so a plain confirm in PerformSearch acts on the top
            // match.
            SelectedBoxResult = SearchResult.FirstOrDefault();

            IsSearching = false;
        }

        /// <summary>
        /// Perform the search
        /// </summary>
        /// <returns>Search task</returns>
        public async Task PerformSearch()
        {
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                return;
            }

            if (SelectedBoxResult == null)
            {
                return;
            }

            Log.Info("Autocomplete item is selected. Executing action related to that item.");

            // The selection is captured first because setting SearchText to empty runs a new
            // autocomplete search, which sets SelectedBoxResult to null.
            var activeBoxResult = SelectedBoxResult;
            SearchText = string.Empty;
            
            await ProcessSearchResult(activeBoxResult);
        }

        public Task ProcessSearchResult(SearchBoxResultViewModel searchBoxResultViewModel)
        {
            // Closing the popup also clears the search text, and raising the counter makes any
            // running autocomplete drop its results in SequenceChanged.
            IsSearchPopupOpened = false;
            _autoCompleteSequence++;

            return AddApplicationToShortcuts(searchBoxResultViewModel.Item);
        }

        /// <summary>
        /// Is the current sequence different from the specified sequence
        /// </summary>
        /// <param name="currentSequence">Sequence number being validated</param>
        /// <returns>True if the current sequence has changed</returns>
        private bool SequenceChanged(long currentSequence)
        {
            // True when any later run or ProcessSearchResult has raised the counter since the
            // caller captured its value.
            return currentSequence != _autoCompleteSequence;
        }
    }
}
