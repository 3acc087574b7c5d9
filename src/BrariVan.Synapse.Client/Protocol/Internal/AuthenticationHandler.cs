/*
 * Runs the client's authentication exchange over a protocol channel that is already set up. A new
 * messaging channel with a random id is created for the exchange and disposed when it ends. Over
 * it the client sends its credentials, waits for a success reply, sends a ready message and waits
 * for the server's ready. These steps must run in that order. A failed read or a cancellation
 * propagates as an exception, so a call that completes means both sides are ready.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.ProtocolV1;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
  internal sealed class AuthenticationHandler : IAuthenticationHandler
  {
    private static readonly ILog Log = LogManager.GetLogger<AuthenticationHandler>();

    private readonly IMessagingChannelFactory _messagingChannelFactory;

    public AuthenticationHandler(IMessagingChannelFactory messagingChannelFactory)
    {
      _messagingChannelFactory = messagingChannelFactory;
    }

    public async Task PerformAuthentication(ClientIdentity clientIdentity, IProtocolChannel protocolChannel, CancellationToken cancellationToken)
    {
      Log.DebugFormat("Performing authentication as {0}", clientIdentity);

      // The random Guid gives this exchange its own channel id, which the trace lines below print;
      // the using block disposes the channel even when a step throws.
      using (var channel = _messagingChannelFactory.Create(Guid.NewGuid(), protocolChannel))
      {
        Log.TraceFormat("Authentication {0}: sending 'credentials' message...", channel.Id);

        // A null instance id is sent as an empty string, so the field is filled in every
        // credentials message.
        var credentialsMessage = new CredentialMessage
        {
          Application = ProtocolDtoMapper.ToDto(clientIdentity.ApplicationReference),
          ApplicationInstanceId = clientIdentity.ApplicationInstanceId ?? string.Empty
        };

        //Send the 'credentials'
        await channel.WriteMessage(credentialsMessage, cancellationToken).ConfigureAwait(false);

        Log.TraceFormat("Authentication {0}: waiting for 'credentials accepted' message...", channel.Id);

        //Wait for the 'credentials accepted' response
        await channel.ReadMessage<AuthenticationSucceededMessage>(cancellationToken).ConfigureAwait(false);

        Log.TraceFormat("Authentication {0}: sending 'ready' message...", channel.Id);

        //Send my 'ready'
        await channel.WriteMessage(new ReadyMessage(), cancellationToken).ConfigureAwait(false);

        Log.TraceFormat("Authentication {0}: waiting for 'ready' message...", channel.Id);

        //Wait for the 'accepted & ready'
        await channel.ReadMessage<ReadyMessage>(cancellationToken).ConfigureAwait(false);
      }

      Log.InfoFormat("Authentication as {0} performed successfully. Both sides are ready to communicate.", clientIdentity);
    }
  }
}
