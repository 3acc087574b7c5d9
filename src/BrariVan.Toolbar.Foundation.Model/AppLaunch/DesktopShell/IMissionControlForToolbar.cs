/*
 * Lets the toolbar start an entry-point launch, which yields an instance DTO, save the layout,
 * shut down and pass on a native client-click message. Bundle closure is the only synchronous
 * call.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Native;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    public interface IMissionControlForToolbar
    {
        Task<DesktopShellApplicationEntryPointInstanceDto> StartEntryPointLaunch(
            DesktopShellEntryPointLaunchRequestDto launchRequest);

        void OnBundleInstanceClosed(DesktopShellApplicationInstanceDto bundleInstanceDto);

        Task SaveLayout();

        Task Shutdown();

        Task OnClientClicked(NativeWindowsMessage eventData);
    }
}
