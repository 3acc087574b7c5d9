using System;
using System.Collections.ObjectModel;
using System.Linq;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation.UI.MyApps.App;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.UI.MyApps
{
    /// <summary>
    /// The tiles of the apps that can be opened: every app (or only the user's own), less the
    /// toolbar's components; for an area, only the apps that embed in one, each tile launching into
    /// that area. The tiles follow the apps cache until disposed.
    /// </summary>
    internal class AppIconsViewModel : ViewModelBase, IAppIconsViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger<AppIconsViewModel>();

        private readonly IAppsCache _appsCache;
        private readonly IAppIconViewModelFactory _appIconViewModelFactory;
        private UiKey? _areaId;
        private bool _showOnlyMyApps;
        private bool _initialized;
        private IAppIconViewModel _highlightedAppIcon;

        public AppIconsViewModel(IAppsCache appsCache, IAppIconViewModelFactory appIconViewModelFactory)
        {
            _appsCache = appsCache;
            _appIconViewModelFactory = appIconViewModelFactory;
        }

        public ObservableCollection<IAppIconViewModel> ApplicationIcons { get; } = new ObservableCollection<IAppIconViewModel>();

        public IAppIconViewModel HighlightedAppIcon
        {
            get => _highlightedAppIcon;
            set
            {
                if (Equals(value, _highlightedAppIcon)) return;
                _highlightedAppIcon = value;
                OnPropertyChanged();
            }
        }

        public void Initialize(UiKey? areaId = null, bool showOnlyMyApps = false)
        {
            _areaId = areaId;
            _showOnlyMyApps = showOnlyMyApps;
            Refresh();
            if (_initialized)
                return;
            _initialized = true;
            _appsCache.Updated += OnAppsUpdated;
        }

        private void OnAppsUpdated()
        {
            TaskHelper.IgnoreAwait(TaskHelper.RunInMainContext(Refresh), Log, "Failed to refresh the app icons");
        }

        private void Refresh()
        {
            ClearIcons();
            var apps = (_showOnlyMyApps ? _appsCache.MyApps : _appsCache.AllApps) ?? new IToolbarApp[0];
            foreach (var app in apps.Where(app => !app.IsToolbarComponent && (_areaId == null || app.IsEmbeddedApp)))
            {
                ApplicationIcons.Add(_appIconViewModelFactory.Create(app,
                    new AppIconContext(LaunchReferrer.MyApps, FeatureCategories.InAppNavigation, null, _areaId)));
            }
        }

        private void ClearIcons()
        {
            foreach (var icon in ApplicationIcons)
                icon.Dispose();
            ApplicationIcons.Clear();
            HighlightedAppIcon = null;
        }

        public void Dispose()
        {
            _appsCache.Updated -= OnAppsUpdated;
            ClearIcons();
        }
    }
}
