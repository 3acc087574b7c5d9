/*
 * Builds connected messaging sessions for a client identity on top of a caller-supplied transport
 * channel factory. One serializer, handshake handler, channel factory, context factory and handler
 * factory are created once and shared by every instance of this class. Each instance builds its
 * own authentication handler and protocol channel factory around its transport. Create constructs
 * a connection and returns it only after that connection's asynchronous initialization over the
 * protocol channel factory has completed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Client.Protocol.Internal;

namespace BrariVan.Synapse.Client.Protocol
{
    internal sealed class MessagingConnectionFactory : IMessagingConnectionFactory
    {
        #region Static
        private static readonly ILog Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static initializers run in textual order, so this must stay above the fields that take
        /// it; moved below them, they would receive null.
        /// </summary>
        private static readonly IProtocolSerializer ProtocolSerializer = new ProtocolSerializer();
        private static readonly IHandshakeHandler HandshakeHandler = new HandshakeHandler(MessagingConnectionFactory.ProtocolSerializer);
        private static readonly IMessagingChannelFactory MessagingChannelFactory = new MessagingChannelFactory(MessagingConnectionFactory.ProtocolSerializer);
        private static readonly IMessagingContextFactory MessagingContextFactory = new MessagingContextFactory(MessagingConnectionFactory.MessagingChannelFactory);
        private static readonly IMessagingHandlerFactory MessagingHandlerFactory = new MessagingHandlerFactory();
        #endregion

        #region Fields
        private readonly ProtocolChannelFactory _protocolChannelFactory;
        #endregion

        #region Constructors
        public MessagingConnectionFactory(ITransportChannelFactory transportChannelFactory)
        {
            if (transportChannelFactory == null)
                throw new ArgumentNullException("transportChannelFactory", "[NullGuard] transportChannelFactory is null.");

            // A new authentication handler per factory instance, sharing the static channel
            // factory; it, the shared handshake handler and the serializer all go into the
            // protocol channel factory.
            AuthenticationHandler authenticationHandler = new AuthenticationHandler(MessagingConnectionFactory.MessagingChannelFactory);
            this._protocolChannelFactory = new ProtocolChannelFactory(transportChannelFactory, MessagingConnectionFactory.HandshakeHandler, authenticationHandler, MessagingConnectionFactory.ProtocolSerializer);
        }
        #endregion

        #region Methods
        public async Task<IMessagingConnection> Create(
            ClientIdentity clientIdentity,
            IActionHost actionHost,
            CancellationToken cancellationToken)
        {
            if (clientIdentity == null)
                throw new ArgumentNullException("clientIdentity", "[NullGuard] clientIdentity is null.");

            if (actionHost == null)
                throw new ArgumentNullException("actionHost", "[NullGuard] actionHost is null.");

            MessagingConnectionFactory.Log.DebugFormat("Connecting to Synapse as {0}", clientIdentity);
            MessagingConnection connection = new MessagingConnection(clientIdentity, actionHost, MessagingConnectionFactory.MessagingHandlerFactory);
            // If initialization throws, the exception propagates, no connection is returned and
            // the "Connected" line is not logged.
            await AsyncCompatLibExtensions.ConfigureAwait(connection.Initialize(this._protocolChannelFactory, MessagingConnectionFactory.MessagingContextFactory, cancellationToken), false);
            MessagingConnectionFactory.Log.DebugFormat("Connected to Synapse as {0}", clientIdentity);
            return connection ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task`1<BrariVan.Synapse.Client.Protocol.IMessagingConnection> BrariVan.Synapse.Client.Protocol.MessagingConnectionFactory::Create(BrariVan.Synapse.Client.Protocol.ClientIdentity,BrariVan.Synapse.Client.Protocol.IActionHost,System.Threading.CancellationToken)' is null.");
        }
        #endregion
    }
}
