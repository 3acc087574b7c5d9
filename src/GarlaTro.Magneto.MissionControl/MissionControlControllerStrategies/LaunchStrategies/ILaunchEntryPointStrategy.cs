/*
 * Turns an entry point launch request into the launched application entry point instance,
 * asynchronously.
 */
using System.Threading.Tasks;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace GarlaTro.Magneto.MissionControl.MissionControlControllerStrategies.LaunchStrategies
{
    internal interface ILaunchEntryPointStrategy
    {
        Task<DesktopShellApplicationEntryPointInstanceDto> ExecuteAsync(DesktopShellEntryPointLaunchRequestDto launchRequest);
    }
}
