/*
 * Reports a workspace's status by UiKey, either once as a task or as an observable stream of
 * results.
 */
using BrariVan.Shell.Contracts.Modularity;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces
{
    public interface IWorkspaceStatusProvider
    {
        IObservable<WorkspaceStatusResult> GetWorkspaceStatusStream(UiKey workspaceId);
        Task<WorkspaceStatusResult> GetWorkspaceStatus(UiKey workspaceId);
    }
}
