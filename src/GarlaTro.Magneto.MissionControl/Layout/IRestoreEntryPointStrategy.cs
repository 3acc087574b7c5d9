/*
 * Restores entry points for one ambassador proxy from the given component layouts, as a single
 * asynchronous step.
 */
using System.Threading.Tasks;
using GarlaTro.Magneto.MissionControl.AmbassadorIntegration;
using GarlaTro.Magneto.MissionControl.Contracts.Layout;

namespace GarlaTro.Magneto.MissionControl.Layout
{
    internal interface IRestoreEntryPointStrategy
    {
        Task ExecuteAsync(IAmbassadorControllerProxy ambassador, MissionControlComponentLayout[] components);
    }
}
