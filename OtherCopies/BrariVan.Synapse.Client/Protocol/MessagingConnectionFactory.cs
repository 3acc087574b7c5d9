/*
 * Creates initialized messaging connections for a client. The serializer, handshake handler,
 * channel, context and handler factories are static, so every factory instance shares them, and
 * all of them are built around the same protocol serializer. Each instance adds its own
 * authentication handler and a protocol channel factory over the injected transport. Create checks
 * its arguments, builds a MessagingConnection, and awaits its Initialize with the protocol channel
 * and context factories. It logs once before initialization and once after it succeeds.
 */
using Common.Logging;
using BrariVan.Synapse.Client.Protocol.Internal;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client.Protocol
{
    internal sealed class MessagingConnectionFactory : IMessagingConnectionFactory
    {
        private static readonly ILog Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static initializers run in the order they are written, so ProtocolSerializer must come
        /// before the handlers and factories below that read it. Moving it below them would hand
        /// them null. For the same reason, MessagingChannelFactory must precede
        /// MessagingContextFactory.
        /// </summary>
        private static readonly IProtocolSerializer ProtocolSerializer = new ProtocolSerializer();
        private static readonly IHandshakeHandler HandshakeHandler = new HandshakeHandler(ProtocolSerializer);
        private static readonly IMessagingChannelFactory MessagingChannelFactory = new MessagingChannelFactory(ProtocolSerializer);
        private static readonly IMessagingContextFactory MessagingContextFactory = new MessagingContextFactory(MessagingChannelFactory);
        private static readonly IMessagingHandlerFactory MessagingHandlerFactory = new MessagingHandlerFactory();

        /// <summary>
        /// Built once in the constructor and passed to every connection this instance creates.
        /// </summary>
        private readonly ProtocolChannelFactory _protocolChannelFactory;

        public MessagingConnectionFactory(ITransportChannelFactory transportChannelFactory)
        {
            if (transportChannelFactory == null)
            {
                throw new ArgumentNullException("transportChannelFactory", "[NullGuard] transportChannelFactory is null.");
            }

            // Unlike the shared static handlers, each factory instance gets a new authentication
            // handler, built over the shared channel factory.
            var authenticationHandler = new AuthenticationHandler(MessagingChannelFactory);
            _protocolChannelFactory = new ProtocolChannelFactory(transportChannelFactory, HandshakeHandler, authenticationHandler, ProtocolSerializer);
        }

        public async Task<IMessagingConnection> Create(ClientIdentity clientIdentity, IActionHost actionHost, CancellationToken cancellationToken)
        {
            if (clientIdentity == null)
            {
                throw new ArgumentNullException("clientIdentity", "[NullGuard] clientIdentity is null.");
            }

            if (actionHost == null)
            {
                throw new ArgumentNullException("actionHost", "[NullGuard] actionHost is null.");
            }

            Log.DebugFormat("Connecting to Synapse as {0}", clientIdentity);

            // The connection is usable only after Initialize completes, so it is returned only
            // after the await below.
            var messagingConnection = new MessagingConnection(clientIdentity, actionHost, MessagingHandlerFactory);
            // If Initialize throws or the token cancels it, the exception propagates from Create,
            // nothing is returned and the "Connected" line is not logged. ConfigureAwait(false)
            // lets the rest of the method run without the caller's synchronization context.
            await messagingConnection.Initialize(_protocolChannelFactory, MessagingContextFactory, cancellationToken).ConfigureAwait(false);

            Log.DebugFormat("Connected to Synapse as {0}", clientIdentity);

            return messagingConnection ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task`1<BrariVan.Synapse.Client.Protocol.IMessagingConnection> BrariVan.Synapse.Client.Protocol.MessagingConnectionFactory::Create(BrariVan.Synapse.Client.Protocol.ClientIdentity,BrariVan.Synapse.Client.Protocol.IActionHost,System.Threading.CancellationToken)' is null.");
        }
    }
}
