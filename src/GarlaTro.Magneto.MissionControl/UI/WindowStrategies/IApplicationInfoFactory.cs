/*
 * Builds entry point details for an application entry point instance, asynchronously.
 */
using System.Threading.Tasks;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace GarlaTro.Magneto.MissionControl.UI.WindowStrategies
{
    internal interface IApplicationInfoFactory
    {
        Task<DesktopShellEntryPointDetailsDto> GetApplicationInfoAsync(DesktopShellApplicationEntryPointInstanceDto descriptor);
    }
}
