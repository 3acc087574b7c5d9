using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client
{
    /// <summary>
    ///     Factory for the default Synapse client
    /// </summary>
    [Obsolete(
        "Will be removed in the next major version. Please use class ConnectionFactory from assembly BrariVan.Synapse.Client assembly to create connections to Synapse")]
    public interface ISynapseClientFactory
    {
        /// <summary>
        ///     Connects a client
        /// </summary>
        /// <param name="login">Application reference, specifying all identities</param>
        /// <param name="actionHostObj">Optional action host object. If specified it will be the method call target for all callbacks</param>
        /// <param name="cancellationToken">CancellationToken</param>
        Task<ISynapseClient> Connect(ApplicationReference login, object actionHostObj, CancellationToken cancellationToken);

        /// <summary>
        ///     Connects a client
        /// </summary>
        /// <param name="login">Application reference, specifying all identities</param>
        /// <param name="actionHostObj">Optional action host object. If specified it will be the method call target for all callbacks</param>
        /// <param name="timeout">Specifies the client's timeout for an greeter respond task</param>
        Task<ISynapseClient> Connect(ApplicationReference login, object actionHostObj, TimeSpan timeout);

        /// <summary>
        ///     Connects a client
        /// </summary>
        /// <param name="login">Application reference, specifying all identities</param>
        Task<ISynapseClient> Connect(ApplicationReference login, object actionHostObj);

        /// <summary>
        ///     Connects a client
        /// </summary>
        /// <param name="login">Application reference, specifying all identities</param>
        /// <param name="cancellationToken">CancellationToken</param>
        Task<ISynapseClient> Connect(ApplicationReference login, CancellationToken cancellationToken);

        /// <summary>
        ///     Connects a client
        /// </summary>
        /// <param name="login">Application reference, specifying all identities</param>
        /// <param name="timeout">Specifies the client's timeout for an greeter respond task</param>
        Task<ISynapseClient> Connect(ApplicationReference login, TimeSpan timeout);

        /// <summary>
        ///     Connects a client
        /// </summary>
        /// <param name="login">Application reference, specifying all identities</param>
        Task<ISynapseClient> Connect(ApplicationReference login);
    }
}
