using System.Collections.Generic;
using System.Linq;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation.Workspaces;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutStream
{
    /// <summary>
    /// A tab of a running workspace window closed; AreaId is the tab's area and AppKey the app it held.
    /// </summary>
    internal sealed class RunningTabClosedEvent
    {
        public RunningTabClosedEvent(UiKey areaId, string appKey)
        {
            AreaId = areaId;
            AppKey = appKey;
        }

        public UiKey AreaId { get; }

        public string AppKey { get; }

        /// <summary>
        /// One event per area of the closed window that had an app mapped, as RemoveTab fires for a single tab.
        /// </summary>
        public static IEnumerable<RunningTabClosedEvent> CreateEventsFromClosedWindow(IWindowLayoutItem closedWindow)
        {
            return closedWindow.AreaToAppKeyMapping
                .Select(kvp => new RunningTabClosedEvent(UiKey.Create(kvp.Key), kvp.Value))
                .ToArray();
        }
    }
}
