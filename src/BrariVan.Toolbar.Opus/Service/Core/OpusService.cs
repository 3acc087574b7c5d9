/*
 * Public entry point that wires an OpusActionHost to a messaging facade and a connection factory,
 * both built from one endpoint string. It forwards Initialize and Dispose to the host and logs
 * before and after each. The two public constructors chain down to the internal one, which takes
 * the facade and the factory ready-made.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Client;
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Toolbar.Opus.Service.Contracts;

namespace BrariVan.Toolbar.Opus.Service.Core
{
  public sealed class OpusService : IDisposable
  {
    private static readonly ILog Logger = LogManager.GetLogger<OpusService>();

    private readonly OpusActionHost _opusActionHost;
    /// <summary>
    /// Defaults for the two-argument constructor are 20 seconds to connect, 30 seconds for
    /// discovery, and 3 minutes per invocation when an action sets no timeout.
    /// </summary>
    private static readonly TimeSpan DefaultConnectionTimeout = TimeSpan.FromSeconds(20);
    private static readonly TimeSpan DefaultDiscoveryTimeout = TimeSpan.FromSeconds(30);
    private static readonly TimeSpan DefaultInvocationTimeout = TimeSpan.FromMinutes(3);

    public OpusService(string endpoint, IMetadataService metadataService)
      : this(endpoint, DefaultConnectionTimeout, DefaultDiscoveryTimeout, DefaultInvocationTimeout, metadataService)
    { }

    /// <summary>
    /// connectionTimeout reaches both the messaging facade and the connection factory, while
    /// discoveryTimeout goes only to the facade.
    /// </summary>
    public OpusService(string endpoint, TimeSpan connectionTimeout, TimeSpan discoveryTimeout,
      TimeSpan defaultInvocationTimeout, IMetadataService metadataService)
      : this(metadataService, defaultInvocationTimeout, new MessagingFacade(new MessagingConnectionFactory(endpoint),
        connectionTimeout, discoveryTimeout), new ConnectionFactory(endpoint, connectionTimeout))
    { }

    /// <summary>
    /// Takes ready-made collaborators, so the host can be built without an endpoint string.
    /// </summary>
    internal OpusService(IMetadataService metadataService, TimeSpan defaultInvocationTimeout,
      IMessagingFacade messagingFacade, IConnectionFactory connectionFactory)
    {
      _opusActionHost = new OpusActionHost(metadataService, defaultInvocationTimeout, messagingFacade, connectionFactory);
    }


    /// <summary>
    /// Opens the host's connection; until this completes, the host has no connection.
    /// </summary>
    public async Task Initialize()
    {
      Logger.Info("Initializing");

      await _opusActionHost.Initialize().ConfigureAwait(false);

      Logger.Info("Initialized");
    }

    public void Dispose()
    {
      Logger.Info("Disposing");

      _opusActionHost.Dispose();

      Logger.Info("Disposed");
    }
  }
}
