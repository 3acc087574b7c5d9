/*
 * Shares a set of window layouts through the workspace client service. It shares a new layout or a
 * saved one depending on whether a layout id is given. Each path wraps the service's Begin/End
 * pair with TaskFactory.FromAsync on the injected background factory, so the caller gets a task of
 * ShareLayoutResponse.
 */
using System.Threading.Tasks;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    internal class CreateSharedLayoutUrlCommand : ICreateSharedLayoutUrlCommand
    {
        private readonly TaskFactory _backgroundTaskFactory;
        private readonly IWorkspaceClientService _workspaceClientService;

        public CreateSharedLayoutUrlCommand(IWorkspaceClientService workspaceClientService, TaskFactory backgroundTaskFactory)
        {
            _workspaceClientService = workspaceClientService;
            _backgroundTaskFactory = backgroundTaskFactory;
        }
        
        public Task<ShareLayoutResponse> Execute(WindowLayoutData[] windowsData, UiKey? layoutId)
        {
            // A null layoutId goes to the new-layout call; any value goes to the saved-layout call
            // together with that id.
            return layoutId == null
                ? ShareLayout(windowsData)
                : ShareLayout(windowsData, layoutId.Value);
        }

        private Task<ShareLayoutResponse> ShareLayout(WindowLayoutData[] windowsData)
        {
            return _backgroundTaskFactory.FromAsync(_workspaceClientService.BeginShareLayoutAsync,
                _workspaceClientService.EndShareLayoutAsync, windowsData, null);
        }

        private Task<ShareLayoutResponse> ShareLayout(WindowLayoutData[] windowsData, UiKey layoutId)
        {
            return _backgroundTaskFactory.FromAsync(_workspaceClientService.BeginShareSavedLayoutAsync,
                _workspaceClientService.EndShareSavedLayoutAsync, windowsData, layoutId, null);
        }
    }
}
