/*
 * Asynchronously applies a set of component layouts passed as strings.
 */
using System.Threading.Tasks;

namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public interface IAmbassadorLayoutSetter
    {
        Task SetComponentLayouts(string[] componentLayouts);
    }
}
