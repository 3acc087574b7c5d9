/*
 * Performs one request and response call of a remote action over a messaging channel. PerformCore
 * sends a single invocation request that carries the input bytes, the input message reference and
 * a route made of the action reference and the hosting application instance. It then waits for one
 * invocation response and returns its output bytes unchanged, so the payload stays as raw bytes in
 * both directions and is never interpreted here.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.ProtocolV1;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal sealed class RemoteActionInvocationHandler : MessagingHandlerBase<byte[]>
    {
        private static readonly ILog Log = LogManager.GetLogger<RemoteActionInvocationHandler>();

        private readonly RemoteActionMetadata _metadata;
        private readonly byte[] _inputMessage;

        public RemoteActionInvocationHandler(RemoteActionMetadata metadata, byte[] inputMessage)
        {
            _metadata = metadata;
            _inputMessage = inputMessage;
        }
        
        /// <summary>
        /// Supplies this class's static log as the Logger that the base class declares.
        /// </summary>
        protected override ILog Logger => Log;

        protected override async Task<byte[]> PerformCore(IMessagingChannel channel, CancellationToken cancellationToken)
        {
            // Checked before anything is written, so a call that is already cancelled sends no
            // request at all.
            cancellationToken.ThrowIfCancellationRequested();

            Log.TraceFormat("Request {0}: sending invocation request message", channel.Id);
            var requestMessage = new ActionInvocationRequestMessage
                                 {
                                     InputMessageData = _inputMessage,
                                     InputMessageReference = _metadata.Action.InputMessageReference.ToDto(),
                                     Route = new RouteMessage
                                             {
                                                 ActionReference = _metadata.Action.Reference.ToDto(),
                                                 Application = _metadata.Host.ToDto()
                                             }
                                 };
            
            await channel.WriteMessage(requestMessage, cancellationToken);

            Log.TraceFormat("Request {0}: waiting for invocation response message", channel.Id);
            
            // Each call makes exactly one write and one read, and the read gets the same token, so
            // cancelling while waiting abandons the reply.
            var responseMessage = await channel
                                    .ReadMessage<ActionInvocationResponseMessage>(cancellationToken);

            Log.TraceFormat("Request {0}: received invocation response message", channel.Id);
            
            return responseMessage.OutputMessageData;
        }
    }
}
