/*
 * Keeps a fixed endpoint and, on each Connect call, builds a new ConnectionFactory and an
 * UntypedClientConfig for the given login and optional action host object, then hands the
 * connection to it. The overloads differ only in whether they pass an action host, a caller
 * cancellation token or a custom connect timeout. The timeout overloads pass no caller token, and
 * the rest use the five-second default timeout.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Client.Untyped;

namespace BrariVan.Synapse.Client
{
    /// <summary>
    /// A factory that can be used to create Synapse clients that connect to Synapse endpoints.
    /// </summary>
    [Obsolete("Will be removed in the next major version. Please use class ConnectionFactory from assembly BrariVan.Synapse.Client assembly to create connections to Synapse")]
    public sealed class SynapseClientFactory : ISynapseClientFactory
    {
        private static readonly ILog Log = LogManager.GetLogger<SynapseClientFactory>();
        private readonly Endpoint _endpoint;

        /// <summary>
        /// Private, so instances come only from the static Create methods.
        /// </summary>
        private SynapseClientFactory(Endpoint endpoint)
        {
            _endpoint = endpoint;
        }

        public static ISynapseClientFactory Create(string endpoint)
        {
            Log.DebugFormat("Creating Synapse client factory using provided endpoint '{0}'", endpoint);
            // The string becomes an Endpoint through its implicit conversion.
            return new SynapseClientFactory(endpoint);
        }

        public static ISynapseClientFactory CreateUsingCommandLineArguments()
        {
            Log.DebugFormat("Initializing Synapse client factory using command line arguments");
            // A missing endpoint argument throws InvalidOperationException here, at creation, not
            // at Connect.
            return new SynapseClientFactory(Endpoint.FromCommandLine());
        }

        public async Task<ISynapseClient> Connect(ApplicationReference login, object actionHostObj,
            System.Threading.CancellationToken cancellationToken)
        {
            // A new ConnectionFactory per call means a new messaging connection factory each time,
            // while the static mappers and serializer stay shared.
            var connectionFactory = new ConnectionFactory(_endpoint);
            var config = new UntypedClientConfig(login, actionHostObj);
            // The result is an UntypedSynapseClient, the implementation type set by
            // UntypedClientConfig.
            return await connectionFactory.Connect<ISynapseClient>(config, cancellationToken);
        }

        public async Task<ISynapseClient> Connect(ApplicationReference login, object actionHostObj, TimeSpan timeout)
        {
            // The custom timeout bounds only this connection's Initialize.
            var connectionFactory = new ConnectionFactory(_endpoint, timeout);
            var config = new UntypedClientConfig(login, actionHostObj);
            return await connectionFactory.Connect<ISynapseClient>(config);
        }

        public async Task<ISynapseClient> Connect(ApplicationReference login, object actionHostObj)
        {
            var connectionFactory = new ConnectionFactory(_endpoint);
            var config = new UntypedClientConfig(login, actionHostObj);
            return await connectionFactory.Connect<ISynapseClient>(config);
        }

        public async Task<ISynapseClient> Connect(ApplicationReference login, System.Threading.CancellationToken cancellationToken)
        {
            var connectionFactory = new ConnectionFactory(_endpoint);
            // No action host is passed, so the client's ActionHost has empty dictionaries and
            // hosts no actions.
            var config = new UntypedClientConfig(login);
            return await connectionFactory.Connect<ISynapseClient>(config, cancellationToken);
        }

        public async Task<ISynapseClient> Connect(ApplicationReference login, TimeSpan timeout)
        {
            var connectionFactory = new ConnectionFactory(_endpoint, timeout);
            var config = new UntypedClientConfig(login);
            return await connectionFactory.Connect<ISynapseClient>(config);
        }

        public async Task<ISynapseClient> Connect(ApplicationReference login)
        {
            var connectionFactory = new ConnectionFactory(_endpoint);
            var config = new UntypedClientConfig(login);
            return await connectionFactory.Connect<ISynapseClient>(config);
        }
    }
}
