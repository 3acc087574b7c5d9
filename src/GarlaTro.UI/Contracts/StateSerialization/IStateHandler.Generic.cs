/*
 * Converts one state type to and from serialized StateData, asynchronously in both directions.
 */
using System.Threading.Tasks;

namespace GarlaTro.UI.Contracts.StateSerialization
{
    public interface IStateHandler<TState>
    {
        Task<TState> ReadAsync(StateData serialized);
        Task<StateData> WriteAsync(TState state);
    }
}
