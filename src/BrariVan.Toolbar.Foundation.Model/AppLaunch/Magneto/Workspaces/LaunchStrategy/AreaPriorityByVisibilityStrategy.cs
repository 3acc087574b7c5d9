/*
 * Orders app launch requests so areas most likely seen by the user start first. It collects the
 * distinct area keys and asks the layout controller for the window and tab visibility of the
 * running ones. Each request is paired with that info, or null, and split into five groups, which
 * are then concatenated: active windows with non-invisible tabs, visible windows with
 * non-invisible tabs, invisible tabs in non-invisible windows, requests without info, and tabs in
 * invisible windows.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using System.Collections.Generic;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy;

[ManualRegistration]
internal class AreaPriorityByVisibilityStrategy : IAreaPriorityStrategy
{
    private readonly IWindowsLayoutController _windowsLayoutController;

    public AreaPriorityByVisibilityStrategy(IWindowsLayoutController windowsLayoutController)
    {
        _windowsLayoutController = windowsLayoutController;
    }

    public LaunchTask<UiKey?>[] PrioritizeAppsToLaunch(IEnumerable<LaunchTask<UiKey?>> launchRequests)
    {
        // Materialized once because the input is enumerated twice: once to collect keys and once
        // to pair requests with visibility.
        LaunchTask<UiKey?>[] launchRequestsArray = launchRequests.ToArray();

        // Requests with a null key are skipped here and duplicate keys collapse, so each area is
        // queried once.
        HashSet<UiKey> areaIds = launchRequestsArray
            .Select(r => r.Data)
            .Where(id => id.HasValue)
            .Select(id => id.Value)
            .ToHashSet();

        Dictionary<UiKey, TabVisibilityInfo> runningTabsVisibility =
            _windowsLayoutController.GetRunningTabsInfoByIds<TabVisibilityInfo>(areaIds,
                (w, t) => new TabVisibilityInfo(w, t));

        var tabVisibililityStatus = launchRequestsArray.Select(r =>
        {
            TabVisibilityInfo tabVisibility = null;

            if (r.Data.HasValue)
            {
                // TryGetValue leaves tabVisibility null when the area is not among the running
                // tabs, which routes the request to the no-info group.
                runningTabsVisibility.TryGetValue(r.Data.Value, out tabVisibility);
            }

            return new
            {
                Request = r,
                TabVisibility = tabVisibility
            };
        }).ToArray();

        // Prioritization of opened and visible tabs:
        var visibleWindowVisibleTab = tabVisibililityStatus
            .Where(t => t.TabVisibility != null &&
                        t.TabVisibility.WindowState == VisibilityState.Active &&
                        t.TabVisibility.TabState != VisibilityState.Invisible)
            .OrderBy(t => t.TabVisibility.TabState);

        // Same filter as the first group but for windows in the Visible state; ordering uses the
        // TabState enum value, and OrderBy is stable, so ties keep the input order.
        var visibleWindowHiddenTab = tabVisibililityStatus
            .Where(t => t.TabVisibility != null &&
                        t.TabVisibility.WindowState == VisibilityState.Visible &&
                        t.TabVisibility.TabState != VisibilityState.Invisible)
            .OrderBy(t => t.TabVisibility.TabState);

        // Invisible tabs in windows that are not invisible, ordered by window state.
        var visibleWindowTab = tabVisibililityStatus
            .Where(t => t.TabVisibility != null &&
                        t.TabVisibility.WindowState != VisibilityState.Invisible &&
                        t.TabVisibility.TabState == VisibilityState.Invisible)
            .OrderBy(t => t.TabVisibility.WindowState);

        // Areas without known tab information.
        var windows = tabVisibililityStatus.Where(t => t.TabVisibility == null);

        // Tabs in invisible windows.
        var invisibleWindows = tabVisibililityStatus
            .Where(t => t.TabVisibility != null &&
                        t.TabVisibility.WindowState == VisibilityState.Invisible)
            .OrderBy(t => t.TabVisibility.TabState);

        // The order of these AddRange calls is the final priority; a request whose states match
        // none of the five filters is left out of the result.
        List<LaunchTask<UiKey?>> runningWindows = [];
        runningWindows.AddRange(visibleWindowVisibleTab.Select(t => t.Request));
        runningWindows.AddRange(visibleWindowHiddenTab.Select(t => t.Request));
        runningWindows.AddRange(visibleWindowTab.Select(t => t.Request));
        runningWindows.AddRange(windows.Select(t => t.Request));
        runningWindows.AddRange(invisibleWindows.Select(t => t.Request));

        return runningWindows.ToArray();
    }
}
