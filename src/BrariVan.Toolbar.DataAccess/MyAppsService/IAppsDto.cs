/*
 * Holds one apps payload: application details, workspaces and attributes, plus the nullable sync
 * date and entity tag that describe that payload.
 */
namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IAppsDto
    {
        IApplicationDetailsDto[] AppDetails { get; }
        IWorkspaceDto[] Workspaces { get; }
        System.DateTimeOffset? LastSyncDate { get; }
        string EntityTag { get; }
        string ConnectedLocationName { get; }
        IApplicationAttributeDto[] Attributes { get; }
    }
}
