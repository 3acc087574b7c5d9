/*
 * Builds ready-to-use protocol channels. Each Create call makes a new ProtocolChannel, has it open
 * a transport and run the handshake, then runs authentication for the given client identity over
 * that channel. The channel is returned only when both steps succeed. The factory holds the
 * handshake and authentication handlers, the serializer and the transport factory, and passes them
 * to every channel it builds.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Client.Diagnostics;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
  internal sealed class ProtocolChannelFactory : IProtocolChannelFactory
  {
    private static readonly ILog Log = LogManager.GetCurrentClassLogger();
    private readonly IHandshakeHandler _handshakeHandler;
    private readonly IProtocolSerializer _protocolSerializer;
    private readonly ITransportChannelFactory _transportChannelFactory;
    private readonly IAuthenticationHandler _authenticationHandler;

    public ProtocolChannelFactory(ITransportChannelFactory transportChannelFactory, [NotNull] IHandshakeHandler handshakeHandler, [NotNull] IAuthenticationHandler authenticationHandler, IProtocolSerializer protocolSerializer)
    {
      _handshakeHandler = handshakeHandler;
      _protocolSerializer = protocolSerializer;
      _authenticationHandler = authenticationHandler;
      _transportChannelFactory = transportChannelFactory;
    }

    public async Task<IProtocolChannel> Create(ClientIdentity clientIdentity, CancellationToken cancellationToken)
    {
      Log.DebugFormat("Creating protocol channel");

      var protocolChannel = new ProtocolChannel(_protocolSerializer);

      // If initialization or authentication throws, the channel is not returned and is
      // disposed here, which releases its transport.
      try
      {
        // ConfigureAwait(false) lets the continuation run without returning to the caller's
        // synchronization context.
        await protocolChannel.Initialize(_transportChannelFactory, _handshakeHandler, cancellationToken)
          .ConfigureAwait(false);

        // Authentication runs over the protocol channel itself, so it must come after Initialize
        // has set up the transport and completed the handshake.
        await _authenticationHandler.PerformAuthentication(clientIdentity, protocolChannel, cancellationToken)
          .ConfigureAwait(false);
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
