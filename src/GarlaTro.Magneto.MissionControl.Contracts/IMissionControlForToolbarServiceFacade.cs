/*
 * Exposes four services through one object, giving toolbar code a single entry point for mission
 * control, shutdown, click callbacks and actions.
 */
using BrariVan.Toolbar.Foundation.Native;

namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public interface IMissionControlForToolbarServiceFacade
    {
        IMissionControl MissionControl { get; }

        IMissionControlShutDownService ShutDownService { get; }

        IMultiProcessHostCallback MultiProcessHost { get; }

        IMissionControlForAmbassador1ActionHost SynapseActionHost { get; }
    }
}
