using GarlaTro.UI.Contracts.StateSerialization;

namespace GarlaTro.UI.StateSerialization
{
    using System.Threading.Tasks;

    /// <summary>
    /// Provides functionality for state serialization.
    /// </summary>
    internal interface IStateDataSerializer
    {
        /// <summary>
        /// Serializes the <paramref name="state"/> data.
        /// </summary>
        /// <typeparam name="TState">
        /// The type of state data.
        /// </typeparam>
        /// <param name="stateKey">
        /// The <see cref="StateKey{TState}"/> of the <paramref name="state"/>.
        /// </param>
        /// <param name="state">
        /// The state to be serialized.
        /// </param>
        /// <returns>
        /// A task containing a result.
        /// </returns>
        Task<StateData> SerializeAsync<TState>(StateKey<TState> stateKey, TState state);

        /// <summary>
        /// Deserializes the <paramref name="stateData"/> data.
        /// </summary>
        /// <typeparam name="TState">
        /// The type of state data.
        /// </typeparam>
        /// <param name="stateKey">
        /// The <see cref="StateKey{TState}"/> of the <paramref name="stateData"/>.
        /// </param>
        /// <param name="stateData">
        /// The state to be deserialized.
        /// </param>
        /// <returns>
        /// A task containing a result.
        /// </returns>
        Task<TState> DeserializeAsync<TState>(StateKey<TState> stateKey, StateData stateData);
    }
}
