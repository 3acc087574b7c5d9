/*
 * Tries to resolve the application entry point instance for a component descriptor within one
 * application instance.
 */
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace GarlaTro.Magneto.MissionControl.UI
{
    internal interface IUiComponentEntryPointSource
    {
        bool TryGetEntryPoint(string applicationInstanceId, IAmbassadorComponentDescriptor descriptor, out DesktopShellApplicationEntryPointInstanceDto entryPoint);
    }
}
