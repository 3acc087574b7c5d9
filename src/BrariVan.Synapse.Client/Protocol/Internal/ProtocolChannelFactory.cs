/*
 * Builds protocol channels ready for use: each Create makes a fresh ProtocolChannel around the
 * shared serializer, initializes it with the transport factory and handshake handler, and then
 * authenticates the given client identity over that same channel. A channel is returned only after
 * both the handshake and authentication have succeeded, and the caller then owns it and has to
 * dispose it.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
 using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal sealed class ProtocolChannelFactory : IProtocolChannelFactory
    {
        private static readonly ILog Log = LogManager.GetLogger<ProtocolChannelFactory>();

        private readonly IHandshakeHandler _handshakeHandler;
        private readonly IProtocolSerializer _protocolSerializer;
        private readonly ITransportChannelFactory _transportChannelFactory;
        private readonly IAuthenticationHandler _authenticationHandler;

        public ProtocolChannelFactory(
            [NotNull] ITransportChannelFactory transportChannelFactory,
            [NotNull] IHandshakeHandler handshakeHandler,
            [NotNull] IAuthenticationHandler authenticationHandler,
            [NotNull] IProtocolSerializer protocolSerializer)
        {
            _handshakeHandler = handshakeHandler;
            _protocolSerializer = protocolSerializer;
            _authenticationHandler = authenticationHandler;
            _transportChannelFactory = transportChannelFactory;
        }

        public async Task<IProtocolChannel> Create(ClientIdentity clientIdentity, CancellationToken cancellationToken)
        {
            Log.DebugFormat("Creating protocol channel");

            // A new channel is made on each call, and the factory keeps no reference to it.
            var protocolChannel = new ProtocolChannel(_protocolSerializer);

            try
            {
                // Authentication writes and reads through the channel itself, so it can only start
                // after Initialize has created the transport and finished the handshake.
                await protocolChannel.Initialize(_transportChannelFactory, _handshakeHandler, cancellationToken).ConfigureAwait(false);
                // If either step throws, the partly built channel is disposed here, which
                // releases its transport.
                await _authenticationHandler.PerformAuthentication(clientIdentity, protocolChannel, cancellationToken).ConfigureAwait(false);
            }
            catch
            {
                protocolChannel.Dispose();
                throw;
            }
            
            Log.DebugFormat("Created protocol channel");

            return protocolChannel;
        }
    }
}
