/*
 * Reads and writes the full set of component layouts as an array, both asynchronously.
 */
using System.Threading.Tasks;
using GarlaTro.Magneto.MissionControl.Contracts.Layout;

namespace GarlaTro.Magneto.MissionControl.Layout
{
    internal interface IMissionControlLayoutStorage
    {
        Task<MissionControlComponentLayout[]> ReadAsync();
        Task WriteAsync(MissionControlComponentLayout[] components);
    }
}
