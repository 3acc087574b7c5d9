/*
 * Non-generic handler that reads and writes state, where a typed StateKey fixes the state type of
 * each call.
 */
using System.Threading.Tasks;

namespace GarlaTro.UI.Contracts.StateSerialization
{
    public interface IStateHandler
    {
        Task<T> ReadStateAsync<T>(StateKey<T> stateKey, StateData stateData);

        Task<StateData> WriteStateAsync<T>(StateKey<T> stateKey, T state);
    }
}
