/*
 * Opens a connection to the endpoint named on the command line, waiting up to ConnectionTimeout. A
 * fresh action host from the injected factory goes into the client config, so the remote side can
 * call back into this process. Each call to Create builds a new ConnectionFactory and a new action
 * host.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Synapse;
using BrariVan.Synapse.Client;

namespace BrariVan.Toolbar.Synapse.Host
{
    internal sealed class HostClientFactory : IHostClientFactory
    {
        /// <summary>
        /// Passed to ConnectionFactory as the limit for establishing the connection.
        /// </summary>
        private static readonly TimeSpan ConnectionTimeout = TimeSpan.FromSeconds(20);

        private readonly ISynapseCommandLineArgumentProvider _commandLineArgumentProvider;
        private readonly Func<IHost1ActionHost> _actionHostFactory;

        public HostClientFactory(
            ISynapseCommandLineArgumentProvider commandLineArgumentProvider,
            Func<IHost1ActionHost> actionHostFactory)
        {
            _commandLineArgumentProvider = commandLineArgumentProvider;
            _actionHostFactory = actionHostFactory;
        }

        public async Task<IHost1Client> Create()
        {
            var connectionFactory = new ConnectionFactory(
                _commandLineArgumentProvider.SynapseEndpoint,
                ConnectionTimeout);

            // One action host is created per connection, not shared between clients.
            var actionHost = _actionHostFactory.Invoke();
            var client = await connectionFactory.Connect(new Host1ClientConfig(actionHost));

            return client;
        }
    }
}
