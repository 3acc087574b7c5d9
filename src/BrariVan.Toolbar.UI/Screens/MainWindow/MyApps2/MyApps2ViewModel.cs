/*
 * Builds one icon view model for each app in the apps cache that is not a toolbar component, and
 * tags each icon with either the my-apps category or the other-apps category. The icons are shown
 * through the collection's default view, which sorts, groups and filters them. Nothing is listed
 * until Initialize runs. After that, every Updated event from the cache rebuilds the list on the
 * main context. Changing SearchTerm only re-runs the view's filter. A drop between two my-apps
 * icons asks the cache to change the app's position. Dispose detaches from the cache and disposes
 * the icons this object created.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.MyApps;
using BrariVan.Toolbar.Foundation.UI.MyApps.App;
using BrariVan.Toolbar.UI.Behaviors.DragDrop;
using Common.Logging;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.MyApps2
{
    /// <summary>
    /// The apps list of the main window: the user's apps first, then every other app, grouped by
    /// category, sorted by name and filtered by the search term. Dropping one of the user's apps
    /// on another moves it to that app's position.
    /// </summary>
    public class MyApps2ViewModel : NotifyPropertyChanged, IMyApps2ViewModel, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger<MyApps2ViewModel>();
        /// <summary>
        /// CanDrop compares icon categories to this instance with Equals. An icon is therefore
        /// draggable only if Refresh gave it this category object or one equal to it.
        /// </summary>
        private static readonly AppCategory MyAppsCategory = new AppCategory("MY APPS", 0);
        private static readonly AppCategory OtherAppsCategory = new AppCategory("ALL OTHER APPS", 1);

        private readonly IAppsCache _appsCache;
        private readonly IAppIconViewModelFactory _appIconViewModelFactory;
        private readonly Func<ISupportService> _supportServiceFactory;
        /// <summary>
        /// Source collection behind AppsView. Only Refresh changes its contents, and this view
        /// model owns and disposes every icon in it.
        /// </summary>
        private readonly ObservableCollection<IAppIconViewModel> _appIcons = new ObservableCollection<IAppIconViewModel>();
        private string _searchTerm;
        private bool _isShown;
        private bool _initialized;

        public MyApps2ViewModel(IAppsCache appsCache, IAppIconViewModelFactory appIconViewModelFactory, Func<ISupportService> supportServiceFactory)
        {
            _appsCache = appsCache;
            _appIconViewModelFactory = appIconViewModelFactory;
            _supportServiceFactory = supportServiceFactory;

            // The default view is the one WPF hands to any control bound to _appIcons. The
            // sorting, grouping and filter set below therefore apply to those bindings too.
            AppsView = CollectionViewSource.GetDefaultView(_appIcons);
            // Icons are ordered by category first and by display name within each category.
            AppsView.SortDescriptions.Add(new SortDescription(nameof(IAppIconViewModel.Category), ListSortDirection.Ascending));
            AppsView.SortDescriptions.Add(new SortDescription(nameof(IAppIconViewModel.DisplayName), ListSortDirection.Ascending));
            AppsView.GroupDescriptions.Add(new PropertyGroupDescription(nameof(IAppIconViewModel.Category)));
            // The filter is evaluated per item whenever the view refreshes, which happens when
            // SearchTerm changes.
            AppsView.Filter = item => MatchesSearchTerm((IAppIconViewModel)item);

            OpenSupportContactsCommand = new AwaitableActionCommand(OpenSupportContacts);
            DropCommand = new ActionCommand<DropInfo>(Drop, CanDrop);
            // Each load resets the search. If the term was null, moving to an empty string still
            // refreshes the view, but both values mean no filtering.
            LoadedCommand = new ActionCommand(() => SearchTerm = string.Empty);
        }

        public bool IsShown
        {
            get => _isShown;
            set
            {
                if (value == _isShown) return;
                _isShown = value;
                OnPropertyChanged(nameof(IsShown));
            }
        }

        public bool Initialized
        {
            get => _initialized;
            private set
            {
                if (value == _initialized) return;
                _initialized = value;
                OnPropertyChanged(nameof(Initialized));
            }
        }

        public string SearchTerm
        {
            get => _searchTerm;
            set
            {
                // An unchanged term skips the refresh. The field must be set before
                // AppsView.Refresh because the filter reads _searchTerm.
                if (value == _searchTerm) return;
                _searchTerm = value;
                AppsView.Refresh();
                OnPropertyChanged(nameof(SearchTerm));
            }
        }

        public ICollectionView AppsView { get; }
        public IEnumerable<IToolbarApp> MyApps => _appsCache.MyApps;
        public IEnumerable<IToolbarApp> AllApps => _appsCache.AllApps;
        public IEnumerable<IAppIconViewModel> AppIconViewModels => _appIcons;

        public ICommand OpenSupportContactsCommand { get; }
        public ICommand DropCommand { get; }
        public ICommand LoadedCommand { get; }

        /// <summary>
        /// Fills the list before subscribing, so the first Updated event rebuilds an already filled
        /// list. Each call adds another subscription.
        /// </summary>
        public void Initialize()
        {
            Refresh();
            _appsCache.Updated += OnAppsChanged;
            Initialized = true;
        }

        private void OnAppsChanged()
        {
            // Refresh changes a collection bound to the UI, so it runs on the main context. Any
            // exception is logged instead of reaching the cache's event.
            TaskHelper.IgnoreAwait(TaskHelper.RunInMainContext(Refresh), Log, "An exception while refreshing my apps.");
        }

        private void Refresh()
        {
            // Old icons are disposed before they are removed, because nothing else holds them
            // after Clear.
            foreach (var appIcon in _appIcons)
            {
                appIcon.Dispose();
            }

            _appIcons.Clear();
            // MyApps only decides the category. An app that appears in MyApps but not in AllApps
            // gets no icon.
            var myAppKeys = new HashSet<string>(_appsCache.MyApps.Select(app => app.AppKey));
            foreach (var app in _appsCache.AllApps.Where(app => !app.IsToolbarComponent))
            {
                // For example, if MyApps holds key "a" and AllApps holds "a" and "b", "a" goes
                // under my apps and "b" goes under all other apps.
                var category = myAppKeys.Contains(app.AppKey) ? MyAppsCategory : OtherAppsCategory;
                _appIcons.Add(_appIconViewModelFactory.Create(app,
                    new AppIconContext(LaunchReferrer.MyApps, FeatureCategories.Apps, null), category));
            }

            // MyApps and AllApps read straight from the cache, so bindings are told to read them
            // again after a rebuild.
            OnPropertyChanged(nameof(MyApps));
            OnPropertyChanged(nameof(AllApps));
        }

        private bool MatchesSearchTerm(IAppIconViewModel appIcon)
        {
            // SearchText takes precedence over DisplayName, and the term is trimmed. For example,
            // "  mail " becomes "mail" and matches "Outlook Mail" because case is ignored. A term
            // that is empty or only whitespace lets every icon through.
            return string.IsNullOrWhiteSpace(_searchTerm)
                   || (appIcon.SearchText ?? appIcon.DisplayName ?? string.Empty).IndexOf(_searchTerm.Trim(), StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static bool CanDrop(DropInfo dropInfo)
        {
            // True only for two different icons that are both in my apps. A null dropInfo, or an
            // item that is not an icon, gives false.
            return dropInfo?.DragSourceItem is IAppIconViewModel source
                   && dropInfo.DropTargetItem is IAppIconViewModel target
                   && source != target
                   && Equals(source.Category, MyAppsCategory)
                   && Equals(target.Category, MyAppsCategory);
        }

        private void Drop(DropInfo dropInfo)
        {
            // The check is repeated because Execute can be called without CanExecute having been
            // consulted.
            if (!CanDrop(dropInfo))
            {
                return;
            }

            var source = (IAppIconViewModel)dropInfo.DragSourceItem;
            var target = (IAppIconViewModel)dropInfo.DropTargetItem;
            Log.Debug($"User moved app '{source.App.AppKey}' to position {target.Position} in my apps.");
            // The cache takes the app's key and the target's position. The icon list is not
            // changed here; any change reaches it through the cache's Updated event and Refresh.
            _appsCache.ChangePosition(source.App.AppKey, target.Position);
        }

        private async Task OpenSupportContacts()
        {
            try
            {
                // The support service is created and called on the thread pool. A failure is
                // logged as a warning, so the command's task does not fault.
                await TaskHelper.RunOnThreadPool(() => _supportServiceFactory().OpenContactDetailsAsync());
            }
            catch (Exception e)
            {
                Log.Warn("Failed to open support contacts", e);
            }
        }

        public void Dispose()
        {
            // Unsubscribes first so that later Updated events stop triggering Refresh. The
            // collection itself is not cleared.
            _appsCache.Updated -= OnAppsChanged;
            foreach (var appIcon in _appIcons)
            {
                appIcon.Dispose();
            }
        }
    }
}
