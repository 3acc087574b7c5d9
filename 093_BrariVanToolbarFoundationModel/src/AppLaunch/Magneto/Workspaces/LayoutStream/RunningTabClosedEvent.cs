using BrariVan.Shell.Contracts.Modularity;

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
    }
}
