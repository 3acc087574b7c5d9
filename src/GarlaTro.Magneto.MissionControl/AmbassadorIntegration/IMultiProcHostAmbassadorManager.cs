/*
 * Adds two values to an entry point source: the descriptor of the multi-process host's application
 * instance and the bundle id of its process.
 */
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.UI;

namespace GarlaTro.Magneto.MissionControl.AmbassadorIntegration
{
    internal interface IMultiProcHostAmbassadorManager : IUiComponentEntryPointSource
    {
        DesktopShellApplicationInstanceDto MultiProcHostAmbassadorInstanceDescriptor { get; }
        string MultiProcHostProcessBundleId { get; }
    }
}
