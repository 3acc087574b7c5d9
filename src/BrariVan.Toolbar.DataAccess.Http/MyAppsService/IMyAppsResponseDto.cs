/*
 * Read-only My Apps response: arrays of app details, workspaces and attributes, a pending-actions
 * flag and the connected location name.
 */
using BrariVan.Toolbar.DataAccess.MyAppsService;

namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    internal interface IMyAppsResponseDto
    {
        IApplicationDetailsDto[] AppDetails { get; }
        IWorkspaceDto[] Workspaces { get; }
        bool HasPendingActions { get; }
        string ConnectedLocationName { get; }
        IApplicationAttributeDto[] Attributes { get; }
    }
}
