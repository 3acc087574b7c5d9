/*
 * Filters an area's app icons by search text and highlights the first icon still visible. Each new
 * SearchText value is pushed into a subject, which is throttled and then refilters every icon.
 * Icons added to the shared collection later are filtered on their own against the current text,
 * so icons that load late still follow the active search. The collection belongs to the injected
 * icons view model; this class initializes it with the area id and disposes it together with the
 * throttle subscription and the collection-change handler.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.UI.MyApps;
using BrariVan.Toolbar.Foundation.UI.MyApps.App;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces
{
    internal class InAppNavigationViewModel : ViewModelBase, IInAppNavigationViewModel, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger<InAppNavigationViewModel>();

        private readonly IAppIconsViewModel _appIconsViewModel;

        /// <summary>
        /// Only used to identify the area in error log messages.
        /// </summary>
        private UiKey _areaId;
        private readonly IDisposable _anchor;
        private IAppIconViewModel _highlightedAppIcon;
        private string _searchText = string.Empty;
        private readonly Subject<string> _searchSubject = new Subject<string>();

        public InAppNavigationViewModel(IAppIconsViewModel appIconsViewModel)
        {
            _appIconsViewModel = appIconsViewModel;
            // Throttle emits a value only after 125 ms with no newer one, so quickly typing a, ab,
            // abc filters once, for abc. Rx emits on a scheduler thread rather than the caller's,
            // so the filtering is handed to TaskHelper.ScheduleInMainContext.
            _anchor = _searchSubject.Throttle(TimeSpan.FromMilliseconds(125))
                .Subscribe(x => TaskHelper.ScheduleInMainContext(() => FilterIcons(x)));

            // Lets icons that arrive after a search has already run still be hidden or shown;
            // Dispose removes this handler.
            _appIconsViewModel.ApplicationIcons.CollectionChanged += ApplicationIconsOnCollectionChanged;
        }

        public ObservableCollection<IAppIconViewModel> ApplicationIcons => _appIconsViewModel.ApplicationIcons;

        public IAppIconViewModel HighlightedAppIcon
        {
            get => _highlightedAppIcon;
            set
            {
                if (Equals(value, _highlightedAppIcon))
                    return;
                _highlightedAppIcon = value;
                OnPropertyChanged();
            }
        }

        public void Initialize(UiKey areaId)
        {
            _areaId = areaId;
            _appIconsViewModel.Initialize(areaId, false);
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                if (value == _searchText)
                    return;
                _searchText = value;
                OnPropertyChanged();
                // Pushed after the change notification; because of the equality check above,
                // setting the same text again never triggers a refilter.
                _searchSubject.OnNext(value);
            }
        }

        /// <summary>
        /// This is quite catch as creation of these VM is async and we don't know what is a case, but we don't want to wait for full loading of all. That's why we still need to check what was loaded and in what state.
        /// </summary>
        /// <param name="filter"></param>
        private void FilterIcons(string filter)
        {
            // Errors are logged with the area id and not rethrown, because this runs from a
            // scheduled callback with no caller to handle them.
            try
            {
                foreach (var appIconViewModel in ApplicationIcons)
                {
                    var matches = MatchesFilter(appIconViewModel.App, filter);
                    appIconViewModel.IsFilteredOut = !matches;
                }

                // Null when no icon matches. An empty filter matches every icon because IndexOf
                // with an empty string returns 0, so clearing the search highlights the first
                // icon.
                HighlightedAppIcon = ApplicationIcons.FirstOrDefault(x => !x.IsFilteredOut);
            }
            catch (Exception e)
            {
                Log.Error($"Failed to filter apps in in-app navigation: {_areaId}", e);
            }
        }

        private void ApplicationIconsOnCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            var newItems = notifyCollectionChangedEventArgs.NewItems;
            // NewItems is null for removals and resets, so only added or replacing items reach the
            // filtering below.
            if (newItems == null || newItems.Count == 0)
                return;
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleInMainContext(() =>
                    {
                        // Read when the scheduled action runs, so it sees the latest text. With no
                        // text, new icons keep the IsFilteredOut value they arrived with and the
                        // highlight is left unchanged.
                        var filter = _searchText;
                        if (string.IsNullOrEmpty(filter))
                            return;
                        foreach (var appIconViewModel in newItems.Cast<IAppIconViewModel>())
                        {
                            var matches = MatchesFilter(appIconViewModel.App, filter);
                            appIconViewModel.IsFilteredOut = !matches;
                        }
                    }),
                Log, $"Failed to filter added apps in in-app navigation: {_areaId}");
        }

        private bool MatchesFilter(IToolbarApp app, string filter)
        {
            // Case-insensitive substring test over keywords, display name and description. For
            // example, filter "cal" matches display name "Calendar" even when keywords are null,
            // since a null field simply counts as no match.
            return Contains(app.Keywords, filter) || Contains(app.DisplayName, filter) ||
                   Contains(app.Description, filter);
        }

        private bool Contains(string text, string filter)
        {
            if (text == null)
                return false;
            return text.IndexOf(filter, StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        public void Dispose()
        {
            // Disposing the subscription stops throttled filters that are still pending. Detaching
            // the handler means the shared collection no longer calls into this instance.
            _appIconsViewModel.Dispose();
            _anchor.Dispose();
            _appIconsViewModel.ApplicationIcons.CollectionChanged -= ApplicationIconsOnCollectionChanged;
        }
    }
}
