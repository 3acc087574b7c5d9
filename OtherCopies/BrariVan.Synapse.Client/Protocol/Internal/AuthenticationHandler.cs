/*
 * Runs the client side of a connection handshake over a protocol channel. It wraps the channel in
 * a short-lived messaging channel with a fresh id, sends the client's credentials and waits for
 * the acceptance message. It then sends a ready message and waits for one back. The messaging
 * channel is disposed whether the handshake completes or throws, and the success message is logged
 * only after all four steps finish.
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
        private static readonly ILog Log = LogManager.GetCurrentClassLogger();

        private readonly IMessagingChannelFactory _messagingChannelFactory;

        public AuthenticationHandler(IMessagingChannelFactory messagingChannelFactory)
        {
            _messagingChannelFactory = messagingChannelFactory;
        }

        public async Task PerformAuthentication(
            ClientIdentity clientIdentity,
            IProtocolChannel protocolChannel,
            CancellationToken cancellationToken)
        {
            Log.DebugFormat("Performing authentication as {0}", clientIdentity);

            // A new Guid per call gives each handshake its own id, which every trace line below
            // includes so separate attempts can be told apart in the log.
            IMessagingChannel messagingChannel = _messagingChannelFactory.Create(Guid.NewGuid(), protocolChannel);

            try
            {
                // A null instance id is sent as an empty string, so the credentials message never
                // carries null for that field.
                var credentials = new CredentialMessage
                {
                    Application = ProtocolDtoMapper.ToDto(clientIdentity.ApplicationReference),
                    ApplicationInstanceId = clientIdentity.ApplicationInstanceId ?? string.Empty
                };

                Log.TraceFormat("Authentication {0}: sending 'credentials' message...", messagingChannel.Id);
                await messagingChannel.WriteMessage(credentials, cancellationToken)
                    .ConfigureAwait(false);

                Log.TraceFormat("Authentication {0}: waiting for 'credentials accepted' message...", messagingChannel.Id);
                // The returned message is discarded; the handshake only needs it to arrive before
                // moving on.
                await messagingChannel.ReadMessage<AuthenticationSucceededMessage>(cancellationToken)
                    .ConfigureAwait(false);

                Log.TraceFormat("Authentication {0}: sending 'ready' message...", messagingChannel.Id);
                // The ready message is written only after the acceptance has been read, keeping
                // the four steps strictly in sequence.
                await messagingChannel.WriteMessage(new ReadyMessage(), cancellationToken)
                    .ConfigureAwait(false);

                Log.TraceFormat("Authentication {0}: waiting for 'ready' message...", messagingChannel.Id);
                await messagingChannel.ReadMessage<ReadyMessage>(cancellationToken)
                    .ConfigureAwait(false);
            }
            finally
            {
                // This runs on success, failure and cancellation alike; an exception still
                // propagates after disposal, so the success log below is skipped.
                if (messagingChannel != null)
                {
                    messagingChannel.Dispose();
                }
                messagingChannel = null;
            }

            Log.InfoFormat(
                "Authentication as {0} performed successfully. Both sides are ready to communicate.",
                clientIdentity);
        }
    }
}
