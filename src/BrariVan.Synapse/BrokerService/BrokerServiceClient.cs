/*
 * Wraps one broker connection. The constructor only prepares a connection factory for the endpoint
 * with a 20-second timeout and a ClientHost fed by the environment's metadata provider. Initialize
 * opens the connection, and Dispose closes it.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Synapse.Client;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.Fields;

namespace BrariVan.Synapse.BrokerService
{
	/// <summary>
	/// Implementation of the client API of BrokerService API.
	/// </summary>
	public sealed class BrokerServiceClient : IDisposable
	{
		private static readonly TimeSpan ConnectionTimeout = TimeSpan.FromSeconds(20d);

		private readonly IConnectionFactory _connectionFactory;

		private readonly ClientHost _clientHost;

		private IBroker1Client _messagingClient;

		public BrokerServiceClient(Environment.Environment.IEnvironment environment, string endpoint)
		{
			_connectionFactory = new ConnectionFactory((Endpoint)endpoint, ConnectionTimeout);

			_clientHost = new ClientHost(environment.MetadataSetProvider);
		}


		public async Task Initialize()
		{
			// The config carries the ClientHost, which implements the action host interface; until
			// this await completes _messagingClient stays null, and Dispose then does nothing.
			_messagingClient = await _connectionFactory.Connect<IBroker1Client>(new Broker1ClientConfig(_clientHost)).ConfigureAwait(false);
		}

		public void Dispose()
		{
			_messagingClient?.Dispose();
		}
	}
}
