/*
 * Renames area ids in incoming window layouts that clash with tabs already running in the active
 * workspace. The parts of each window are visited by one TabsDeduplicator, seeded with the running
 * tab ids and any detached area layouts. The map that visitor builds is returned. The two shorter
 * overloads both feed the three-argument one.
 */
using System.Collections.Generic;
using System.Linq;
using BrariVan.Shell.Contracts.Modularity;
using Common.Logging;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    internal class WorkspaceAreaDeduplicator : IWorkspaceAreaDeduplicator
    {
        private static readonly ILog Logger = LogManager.GetLogger<WorkspaceAreaDeduplicator>();

        public Dictionary<UiKey, UiKey> CoerceWindowAreaDuplicates(IWorkspaceManagerState state, WindowLayoutData windowLayout)
        {
            // A single window layout becomes a one-item sequence, so it shares the main path
            // together with its detached area layouts.
            IEnumerable<WindowDto> middleLayoutWindow = Enumerable.Repeat(windowLayout.WindowDto, 1);
            IEnumerable<SerializedRemoteAreaLayout> middleLayoutDetachedAreas = windowLayout.AreaLayouts;

            return CoerceAreaIdDuplicates(state, middleLayoutWindow, middleLayoutDetachedAreas);
        }

        public Dictionary<UiKey, UiKey> CoerceAreaIdDuplicates(IWorkspaceManagerState state,
            IEnumerable<WindowDto> windows)
        {
            // Only windows are given here, so no detached area layouts are considered.
            return CoerceAreaIdDuplicates(state, windows, Enumerable.Empty<SerializedRemoteAreaLayout>());
        }

        public Dictionary<UiKey, UiKey> CoerceAreaIdDuplicates(IWorkspaceManagerState state,
            IEnumerable<WindowDto> windows, IEnumerable<SerializedRemoteAreaLayout> areaLayouts)
        {
            // The workspace sync root is held for the whole visit, so the running tab ids read
            // below and the visit see one consistent workspace state.
            lock (state.GetWorkspaceContextSyncRoot())
            {
                // One visitor is shared across all windows, so every window adds to the same map.
                var tabsDeduplicator = new TabsDeduplicator(state.GetActiveWorkspaceContext().RunningTabIds,
                    areaLayouts);

                foreach (var windowLayout in windows)
                {
                    windowLayout.PartsHolder.Accept(tabsDeduplicator);
                }

                // The logged count is the size of the returned map.
                Logger.InfoFormat("AreaIds de-duplicated, duplicates count: {0}",
                    tabsDeduplicator.CoercedTabIdToInitialTabIdMap.Count);

                return tabsDeduplicator.CoercedTabIdToInitialTabIdMap;
            }
        }
    }
}
