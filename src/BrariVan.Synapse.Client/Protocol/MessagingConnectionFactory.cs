/*
 * Creates connected messaging connections for a client identity. The serializer, handshake handler
 * and the channel, context and handler factories are static, so every factory instance shares
 * them. Each instance owns a protocol channel factory built around its own transport factory and a
 * new authentication handler. Create builds the connection and returns it only after its
 * Initialize call has completed. A failure or cancellation there surfaces from Create.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Client.Protocol.Internal;
using BrariVan.Synapse.Client.Protocol.Internal.Transport;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Protocol
{
  public sealed class MessagingConnectionFactory : IMessagingConnectionFactory
  {
    private static readonly ILog Log = LogManager.GetLogger<MessagingContextFactory>();
    [NotNull] private readonly ProtocolChannelFactory _protocolChannelFactory;

    /// <summary>
    /// Static initializers run in textual order, so ProtocolSerializer and MessagingChannelFactory
    /// must stay declared above the fields that take them.
    /// </summary>
    private static readonly IProtocolSerializer ProtocolSerializer = new ProtocolSerializer();
    private static readonly IHandshakeHandler HandshakeHandler = new HandshakeHandler(ProtocolSerializer);
    private static readonly IMessagingChannelFactory MessagingChannelFactory = new MessagingChannelFactory(ProtocolSerializer);
    private static readonly IMessagingContextFactory MessagingContextFactory = new MessagingContextFactory(MessagingChannelFactory);
    private static readonly IMessagingHandlerFactory MessagingHandlerFactory = new MessagingHandlerFactory();

    /// <summary>
    /// Convenience overload that builds a pipe transport for the given endpoint.
    /// </summary>
    public MessagingConnectionFactory([NotNull] string endpoint)
      : this(new PipeTransportChannelFactory(endpoint))
    {
    }

    [SuppressMessage("ReSharper", "EmptyGeneralCatchClause")]
    public MessagingConnectionFactory([NotNull] ITransportChannelFactory transportChannelFactory)
    {
      var authenticationHandler = new AuthenticationHandler(MessagingChannelFactory);
      _protocolChannelFactory = new ProtocolChannelFactory(transportChannelFactory, HandshakeHandler, authenticationHandler, ProtocolSerializer);
    }

    public async Task<IMessagingConnection> Create([NotNull] ClientIdentity clientIdentity, [NotNull] IActionHost actionHost, CancellationToken cancellationToken)
    {
      Log.DebugFormat("Connecting to Synapse as {0}", clientIdentity);

      var connection = new MessagingConnection(clientIdentity, actionHost, MessagingHandlerFactory);

      await connection.Initialize(_protocolChannelFactory, MessagingContextFactory, cancellationToken).ConfigureAwait(false);

      Log.DebugFormat("Connected to Synapse as {0}", clientIdentity);

      return connection;
    }
  }
}
