/*
 * Adapter that is initialized with a channel provider for the workspace service and can bring a
 * workspace to the front by its id.
 */
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Core.Wcf.Infrastructure;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutStream
{
    public interface IPersonaWorkspaceBackwardCompatibilityAdapter
    {
        void BringToFrontWorkspace(UiKey workspaceId);

        void Initialize(IChannelOperationProvider<IWorkspaceService> workspaceChannelProvider);
    }
}
