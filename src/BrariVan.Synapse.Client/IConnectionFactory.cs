/*
 * Declares how a client of type TClient connects to an endpoint within a connect timeout, from a
 * client config and optionally an application instance id that may be null, with cancellation
 * optional.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client
{
    public interface IConnectionFactory
    {
        Endpoint Endpoint { get; }

        TimeSpan ConnectTimeout { get; }

        Task<TClient> Connect<TClient>(ClientConfig<TClient> config, CancellationToken cancellationToken = default(CancellationToken))
            where TClient : ISynapseClient;

        Task<TClient> Connect<TClient>(ClientConfig<TClient> config, [CanBeNull]string appInstanceId, CancellationToken cancellationToken = default(CancellationToken))
            where TClient : ISynapseClient;
    }
}
