/*
 * Holds helpers shared by the launch strategies: extensions that split a window's tabs into three
 * priority groups, a class that maps a window and a tab to visibility states, a queue strategy
 * that starts every task at once, and a request object that bundles what is needed to restore a
 * window. The groups come from each tab's active and selected flags. A tab that is both active and
 * selected appears in both the first and the second group, while the third group holds only tabs
 * that are neither.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.DataAccess.Analytic;
using System.Collections.Generic;
using System.Linq;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy
{
    internal static class TabPriorityExtensions
    {
        public static IEnumerable<UiKey> GetFirstPriorityTabIds(this WindowLayoutItem window)
        {
            // ToArray materializes the result, so callers get a fixed set rather than a query that
            // re-reads the tabs.
            return window.Dto.GetTabs().Where(t => t.IsActive).Select(t => t.AreaId).ToArray();
        }

        public static IEnumerable<UiKey> GetSecondPriorityTabIds(this WindowLayoutItem window)
        {
            return window.Dto.GetTabs().Where(t => t.IsSelected).Select(t => t.AreaId).ToArray();
        }

        public static IEnumerable<UiKey> GetThirdPriorityTabIds(this WindowLayoutItem window)
        {
            return window.Dto.GetTabs().Where(t => !t.IsSelected && !t.IsActive).Select(t => t.AreaId).ToArray();
        }
    }

    internal class TabVisibilityInfo
    {
        public VisibilityState WindowState { get; }
        public VisibilityState TabState { get; }

        public TabVisibilityInfo(WindowDto window, TabDto tab)
        {
            this.WindowState = GetWindowVisibilityState(window);
            this.TabState = GetTabVisibilityState(tab);
        }

        /// <summary>
        /// Window activity takes precedence over its size state: an active window counts as Active
        /// even when minimized. Otherwise a normal or maximized window is Visible and only a
        /// minimized one is Invisible.
        /// </summary>
        private VisibilityState GetWindowVisibilityState(WindowDto window)
        {
            if (window.IsActive)
            {
                return VisibilityState.Active;
            }

            if (window.WindowState != System.Windows.WindowState.Minimized)
            {
                return VisibilityState.Visible;
            }

            return VisibilityState.Invisible;
        }

        /// <summary>
        /// An active tab is Active whether selected or not; a tab is Visible only when it is
        /// selected but not active.
        /// </summary>
        private VisibilityState GetTabVisibilityState(TabDto tab)
        {
            if (tab.IsActive)
            {
                return VisibilityState.Active;
            }

            if (!tab.IsSelected)
            {
                return VisibilityState.Invisible;
            }

            return VisibilityState.Visible;
        }
    }

    /// <summary>
    /// There is no queue and no cap, so every enqueued task starts at once.
    /// </summary>
    internal class UnlimitedLaunchQueueStrategy : ILaunchQueueStrategy
    {
        public void Enqueue(params ILaunchTask[] launchTasks)
        {
            foreach (ILaunchTask task in launchTasks)
            {
                // The launch is not awaited, so Enqueue returns right after calling Launch on each
                // task.
                TaskHelper.IgnoreAwait(task.Launch());
            }
        }

        public bool TryRemoveFromQueue(string launchTaskKey)
        {
            //nothing to do here, all tasks are already in execution.
            return true;
        }

        public bool TrySetTopPriority(string launchTaskKey)
        {
            //nothing to do here, all tasks are already in execution.
            return true;
        }
    }

    internal class WindowRestoreRequest
    {
        public UiKey[] AreaKeys { get; }
        public WindowLayoutItem Window { get; }
        public LaunchReferrer Referrer { get; }
        public bool NeedsActivation { get; }

        public WindowRestoreRequest(UiKey[] areaKeys, WindowLayoutItem window, LaunchReferrer referrer, bool needsActivation)
        {
            AreaKeys = areaKeys;
            Window = window;
            Referrer = referrer;
            NeedsActivation = needsActivation;
        }
    }
}
