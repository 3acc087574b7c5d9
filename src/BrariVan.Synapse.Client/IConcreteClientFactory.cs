using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client
{
    /// <summary>
    ///     Factory for the Synapse Client/Proxy
    /// </summary>
    /// <typeparam name="TClient">Type of the Synapse client or Synapse proxy interface to be resolved</typeparam>
    [Obsolete(
        "Will be removed in the next major version. Please use class ConnectionFactory from assembly BrariVan.Synapse.Client assembly to create connections to Synapse")]
    public interface IConcreteClientFactory<TClient>
    {

        /// <summary>
        ///     This method creates an is able to connect to a Synapse Client/Proxy.
        /// </summary>
        /// <returns>Type of TClient. Returns a Synapse Client/Proxy.</returns>
        Task<TClient> Connect(ISynapseClientFactory factory);

        /// <summary>
        ///     This method creates an instance able to connect to a Synapse Client/Proxy.
        /// </summary>
        /// <returns>Type of TClient. Returns a Synapse Client/Proxy.</returns>
        Task<TClient> Connect(ISynapseClientFactory factory, CancellationToken cancellationToken);
    }
}
