/*
 * Fetches workspace descriptions as IWorkspaceDto items, the same type that IAppsDto exposes in
 * Workspaces.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.MyAppsService;

namespace BrariVan.Toolbar.DataAccess.WorkspaceService
{
    public interface IWorkspacesServiceClient
    {
        Task<IEnumerable<IWorkspaceDto>> GetWorkspaceDescriptions();
    }
}
