/*
 * Core Mission Control operations: saving the layout, starting an entry point launch that yields
 * the new instance, and being told a bundle instance closed.
 */
using System.Threading.Tasks;
using GarlaTro.Magneto.MissionControl.Contracts.Layout;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public interface IMissionControl
    {
        Task SaveLayout();

        /// <summary>
        /// Start entry point launch procedure.
        /// </summary>
        Task<DesktopShellApplicationEntryPointInstanceDto> StartEntryPointLaunch(DesktopShellEntryPointLaunchRequestDto launchRequest);

        /// <summary>
        /// The closed bundle is identified by an application instance DTO.
        /// </summary>
        void OnBundleInstanceClosed(DesktopShellApplicationInstanceDto bundleInstanceDto);
    }
}
