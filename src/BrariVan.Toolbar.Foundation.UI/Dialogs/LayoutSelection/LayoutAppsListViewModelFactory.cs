/*
 * Every public list is built from one snapshot of the apps cache, keyed by app key, which
 * CreateGroup and CreateApplication then look up. A layout's windows are first narrowed by
 * SavedWindows. Windows and layouts given as null become empty lists, null windows are skipped,
 * and groups left with no app are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.UI.IconService;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutSelection
{
    /// <summary>
    /// Builds the lists of the layout dialogs. Each window becomes an application group of the apps
    /// its areas hold (each app once, named from the apps cache, else by its key); a group of one
    /// app is named after the app, a larger one after the window's title. A saved layout is listed
    /// with the groups of its saved windows; one layout of a list is selected at a time, at first
    /// the suggested one.
    /// </summary>
    internal class LayoutAppsListViewModelFactory : ILayoutAppsListViewModelFactory
    {
        private readonly IAppsCache _appsCache;
        private readonly Func<IIconService> _iconServiceFactory;

        public LayoutAppsListViewModelFactory(IAppsCache appsCache, Func<IIconService> iconServiceFactory)
        {
            _appsCache = appsCache;
            _iconServiceFactory = iconServiceFactory;
        }

        public ISavedAndRecoveredLayoutListViewModel CreateListOfLayouts(string recentLayoutName, LayoutDto[] savedLayouts,
            WindowLayoutItem[] runningWindows, UiKey suggestedLayoutId)
        {
            // The running windows become the recovered groups and the saved layouts become the
            // layout list; a null window array gives no groups.
            return new SavedAndRecoveredLayoutListViewModel(
                CreateListOfAppGroups(runningWindows ?? new WindowLayoutItem[0]),
                CreateListOfLayouts(savedLayouts, suggestedLayoutId));
        }

        public IApplicationGroupItemViewModel[] CreateListOfAppGroups(IEnumerable<WindowLayoutItem> windows)
        {
            return CreateListOfAppGroups(windows, AppsByKey());
        }

        public ILayoutItemViewModel[] CreateListOfLayouts(LayoutDto[] savedLayouts)
        {
            // With default(UiKey) as the suggestion, only a layout whose id equals that default
            // starts selected.
            return CreateListOfLayouts(savedLayouts, default(UiKey));
        }

        public ILayoutItemViewModel[] CreateListOfLayouts(LayoutDto[] savedLayouts, UiKey suggestedLayoutId)
        {
            // One snapshot of the cache serves every layout of the list, so all of them name their
            // apps from the same state.
            var apps = AppsByKey();
            var items = (savedLayouts ?? new LayoutDto[0])
                .Select(layout => new LayoutItemViewModel(layout.Name, layout.Id, CreateListOfAppGroups(SavedWindows(layout), apps), false))
                .ToArray();

            foreach (var item in items)
            {
                item.IsSelected = Equals(item.LayoutId, suggestedLayoutId);
                // Each SelectMe handler captures this call's items array, so selecting a layout
                // clears only the layouts of the same list; the selected one is matched by
                // reference.
                item.SelectMe += selected =>
                {
                    foreach (var other in items)
                        other.IsSelected = ReferenceEquals(other, selected);
                };
            }

            // A new array holding the same items, so the handlers above still reach them.
            return items.ToArray<ILayoutItemViewModel>();
        }

        private Dictionary<string, IToolbarApp> AppsByKey()
        {
            // Example: two cached apps sharing an app key keep only the first, and a null AllApps
            // gives an empty map.
            return (_appsCache.AllApps ?? new IToolbarApp[0])
                .GroupBy(app => app.AppKey)
                .ToDictionary(g => g.Key, g => g.First());
        }

        private IApplicationGroupItemViewModel[] CreateListOfAppGroups(IEnumerable<WindowLayoutItem> windows, Dictionary<string, IToolbarApp> apps)
        {
            return windows
                .Where(window => window != null)
                .Select(window => CreateGroup(window, apps))
                .Where(group => group.Applications.Any())
                .ToArray<IApplicationGroupItemViewModel>();
        }

        /// <summary>
        /// The layout's saved windows that its window keys still list.
        /// </summary>
        private static IEnumerable<WindowLayoutItem> SavedWindows(LayoutDto layout)
        {
            return layout.Windows
                .Where(w => w?.Saved?.Dto?.WindowId != null)
                .Where(w => layout.WindowKeys.Contains(w.Saved.Dto.WindowId))
                .Select(w => w.Saved);
        }

        private ApplicationGroupItemViewModel CreateGroup(WindowLayoutItem window, IDictionary<string, IToolbarApp> apps)
        {
            // Several areas showing the same app count it once, and empty keys are skipped.
            var applications = (window.AreaToAppKeyMapping ?? new Dictionary<string, string>()).Values
                .Where(appKey => !string.IsNullOrEmpty(appKey))
                .Distinct()
                .Select(appKey => CreateApplication(appKey, apps))
                .ToArray();

            // Example: apps "Mail" and "Chat" in a window with no title give the name "Mail,
            // Chat". A window with one app takes that app's name even when it has a title.
            var groupName = applications.Length == 1
                ? applications[0].ApplicationName
                : window.Dto?.Title ?? string.Join(", ", applications.Select(a => a.ApplicationName));
            return new ApplicationGroupItemViewModel(groupName, applications);
        }

        private IApplicationItemViewModel CreateApplication(string appKey, IDictionary<string, IToolbarApp> apps)
        {
            // A key not in the cache keeps the key as its name and gets no image function.
            if (!apps.TryGetValue(appKey, out var app))
                return new ApplicationItemViewModel(appKey, appKey, null);

            return new ApplicationItemViewModel(appKey, app.DisplayName ?? app.Name ?? appKey,
                () => _iconServiceFactory().GetAppImage(app.AppId).Image);
        }
    }
}
