/*
 * Contract for sharing window layouts. It builds share responses either from running windows or
 * from a saved layout's windows, where the saved layout is identified by UiKey. It fetches a
 * shared layout by a numeric long id, returned as a snapshot of window layout items.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using MagnetoServices = GarlaTro.Magneto.RemoteTabs.Contracts;
using MagnetoModel = GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.LayoutSharing
{
    public interface ILayoutSharingService
    {
        Task<MagnetoServices.ShareLayoutResponse> CreateSharedLayoutResponse(MagnetoServices.WindowLayoutData[] runningWindowsToShare);

        Task<GenericSnapshotDto<WindowLayoutItem[]>> GetSharedLayout(long layoutId);

        Task<MagnetoServices.ShareLayoutResponse> CreateShareSavedLayoutResponse(MagnetoServices.WindowLayoutData[] savedLayoutWindowsToShare, BrariVan.Shell.Contracts.Modularity.UiKey layoutId);
    }
}
