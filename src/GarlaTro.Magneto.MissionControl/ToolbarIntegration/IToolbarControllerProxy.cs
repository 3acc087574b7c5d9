/*
 * Extends the toolbar controller contract with an asynchronous notice that an entry point has
 * begun opening.
 */
using System.Threading.Tasks;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.Contracts.ToolbarIntegration;

namespace GarlaTro.Magneto.MissionControl.ToolbarIntegration
{
    internal interface IToolbarControllerProxy : IToolbarController
    {
        Task OnBeginOpenEntryPointAsync(DesktopShellEntryPointLaunchingEventDto descriptor);
    }
}
