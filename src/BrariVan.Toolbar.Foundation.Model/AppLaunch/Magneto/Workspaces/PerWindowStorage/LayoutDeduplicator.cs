/*
 * Finds tab area ids shared between window layouts and hands the affected layouts to the injected
 * coerce strategy, together with the ids to coerce against. The two Fix methods build (AreaId,
 * WindowId) pairs, pick out the windows involved in a clash, and then coerce them one at a time.
 * Each coerced window's resulting tab ids are added to a growing used-id set, so later windows are
 * checked against tabs already settled. The Regenerate methods call the strategy on every given
 * layout without first looking for clashes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;
using System.Linq.Expressions;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
    [ManualRegistration]
    class LayoutDeduplicator : ILayoutDeduplicator
    {
        private readonly IWindowLayoutItemCoerceStrategy _coerceStrategy;
        public LayoutDeduplicator(IWindowLayoutItemCoerceStrategy coerceStrategy)
        {
            _coerceStrategy = coerceStrategy;
        }

        public WindowLayoutItem RegenerateWindowTabsIds(WindowLayoutItem windowLayout)
        {
            if (windowLayout == null)
            {
                return null;
            }

            // Only this window's own tab area ids are passed as the ids to coerce.
            var tabIdsToCoerce = windowLayout.Dto.GetTabs().Select(tab => tab.AreaId).ToArray();
            return _coerceStrategy.CoerceWindowTabs(windowLayout, tabIdsToCoerce);
        }

        public WindowLayoutItem[] RegenerateIds(WindowLayoutItem[] windowLayouts)
        {
            // Tab ids from every layout in the array are gathered once, so each layout is coerced
            // against the full set and not just its own tabs.
            var tabIdsToCoerce = windowLayouts.SelectMany(w => w.Dto.GetTabs()).Select(tab=> tab.AreaId).ToArray();
            return windowLayouts.Select(w =>
            {
                var layout = _coerceStrategy.CoerceWindowTabs(w, tabIdsToCoerce);
                // Each returned layout also gets a freshly created window id, set on its DTO after
                // coercion.
                layout.Dto.WindowId = BrariVan.Shell.Contracts.Modularity.UiKey.Create();
                return layout;
            }).ToArray();
        }
        public BrariVan.Shell.Contracts.Modularity.UiKey[] FixPossibleSavedWindowsDuplicates(StorableWindow[] windows)
        {
            var runningWindowIdsPairs = windows
                .Where(w => w.Running?.Dto != null)
                .SelectMany(w => w.Running.Dto.GetTabs().Select(t => (t.AreaId, w.Running.Dto.WindowId)))
                .ToArray();

            var savedWindowIdsPairs = windows
                .Where(w => w.Saved?.Dto != null)
                .SelectMany(w => w.Saved.Dto.GetTabs().Select(t => (t.AreaId, w.Saved.Dto.WindowId)));

            // An area id counts as a clash when its pairs carry more than one distinct window id,
            // and every window id in that group is kept, running ones included. Example: tab A in
            // running W1 and in saved W2 yields [W1, W2]. The same tab under W1 in both running
            // and saved counts once and is not flagged.
            var idsThatAreInBothRunningAndSaved = runningWindowIdsPairs
                .Concat(savedWindowIdsPairs)
                .GroupBy(t => t.AreaId)
                .Where(g => g.Select(t=>t.WindowId).Distinct().Count() > 1)
                .SelectMany(g => g.Select(t => t.WindowId))
                .Distinct()
                .ToArray();
          
            // The set is seeded with running tab ids only, and saved tabs join it as each flagged
            // window is coerced, so later saved windows are coerced against the tabs of earlier
            // ones.
            var usedIds = new HashSet<BrariVan.Shell.Contracts.Modularity.UiKey>(runningWindowIdsPairs.Select(t => t.AreaId));

            foreach (var window in windows)
            {
                // Only saved layouts are replaced here, so a running window id in the result just
                // selects any saved layout that shares it.
                if (window.Saved?.Dto != null && idsThatAreInBothRunningAndSaved.Contains(window.Saved.Dto.WindowId))
                {
                    window.Saved = _coerceStrategy.CoerceWindowTabs(window.Saved, usedIds);

                    foreach (var tabId in window.Saved.Dto.GetTabs().Select(tab => tab.AreaId).ToArray())
                    {
                        usedIds.Add(tabId);
                    }
                }
            }

            return idsThatAreInBothRunningAndSaved;

        }

        public BrariVan.Shell.Contracts.Modularity.UiKey[] FixPossibleRunningWindowsDuplicates(StorableWindow[] windows)
        {
            var runningWindowIdsPairs = windows
                .Where(w => w.Running?.Dto != null)
                .SelectMany(w=>w.Running.Dto.GetTabs().Select(t => (t.AreaId, w.Running.Dto.WindowId)))
                .ToArray();

            var idsOfWindowsWithDuplicateTabs = runningWindowIdsPairs
                .GroupBy(t => t.AreaId)
                .Where(g => g.Count() > 1)
                .SelectMany(g => g.Select(t => t.WindowId))
                .Distinct()
                .ToArray();

            var usedIds = new HashSet<BrariVan.Shell.Contracts.Modularity.UiKey>(runningWindowIdsPairs.Select(t => t.AreaId));

            foreach (var window in windows)
            {
                if (window.Running?.Dto != null && idsOfWindowsWithDuplicateTabs.Contains(window.Running.Dto.WindowId))
                {
                    // From the seeding above, the set already holds this window's own tab ids when
                    // it is coerced.
                    window.Running = _coerceStrategy.CoerceWindowTabs(window.Running, usedIds);

                    foreach (var tabId in window.Running.Dto.GetTabs().Select(tab => tab.AreaId).ToArray())
                    {
                        usedIds.Add(tabId);
                    }
                }
            }

            return idsOfWindowsWithDuplicateTabs;

        }
    }
}
