/*
 * Loads the layout either with no input or from a given array, and saves it with a flag for
 * Mission Control shutting down. It creates, restores and removes per-bundle checkpoints by id,
 * and reads the whole layout or one ambassador's layout.
 */
using System.Threading.Tasks;
using GarlaTro.Magneto.MissionControl.Contracts.Layout;

namespace GarlaTro.Magneto.MissionControl.Layout
{
    internal interface IMissionControlLayoutController
    {
        Task LoadLayoutAsync();
        Task LoadLayoutAsync(MissionControlComponentLayout[] components);
        Task SaveLayoutAsync(bool isMissionControlShuttingDown);
        Task<string> CreateApplicationBundleCheckPoint(string applicationInstanceId);
        Task RestoreApplicationBundleCheckPoint(string checkPointId);
        void RemoveApplicationBundleCheckPoint(string checkPointId);
        Task<MissionControlComponentLayout[]> GetAmbassadorLayoutAsync(string applicationInstanceId);
        Task<MissionControlComponentLayout[]> GetLayoutAsync();
    }
}
