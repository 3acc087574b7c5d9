using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client
{
    /// <summary>
    ///     Factory for the Synapse Client/Proxy
    /// </summary>
    /// <typeparam name="TClient">Type of the Synapse client or Synapse proxy interface to be resolved</typeparam>
    /// <typeparam name="THost">Type of the actionHost</typeparam>
    [Obsolete(
        "Will be removed in the next major version. Please use class ConnectionFactory from assembly BrariVan.Synapse.Client assembly to create connections to Synapse")]
    public interface IConcreteClientFactory<TClient, in THost>
    {
        /// <summary>
        ///     This method creates an is able to connect to a Synapse Client/Proxy.
        /// </summary>
        /// <param name="host">If we want to connect as a Synapse Client, we have to pass an instance, that implements a Synapse Action Host</param>
        /// <returns>Type of TClient. Returns a Synapse Client/Proxy.</returns>
        Task<TClient> Connect(ISynapseClientFactory factory, THost host);


        /// <summary>
        ///     This method creates an instance able to connect to a Synapse Client/Proxy.
        /// </summary>
        /// <param name="host">If we want to connect as a Synapse Client, we have to pass an instance, that implements a Synapse Action Host</param>
        /// <returns>Type of TClient. Returns a Synapse Client/Proxy.</returns>
        Task<TClient> Connect(ISynapseClientFactory factory, THost host, CancellationToken cancellationToken);
    }
}
