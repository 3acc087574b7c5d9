/*
 * Performs one remote action call over a messaging channel. It writes an invocation request built
 * from the stored metadata and input bytes, then reads one response and returns its output bytes
 * unchanged. It starts waiting for the response only after the request has been written.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.ProtocolV1;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
	internal sealed class RemoteActionInvocationHandler : MessagingHandlerBase<byte[]>
	{
		private static readonly ILog Log = LogManager.GetCurrentClassLogger();

		private readonly RemoteActionMetadata _metadata;
		private readonly byte[] _inputMessage;

		public RemoteActionInvocationHandler(RemoteActionMetadata metadata, byte[] inputMessage)
		{
			_metadata = metadata;
			_inputMessage = inputMessage;
		}

		protected override ILog Logger
		{
			get { return Log; }
		}

		protected override async Task<byte[]> PerformCore(IMessagingChannel channel, CancellationToken cancellationToken)
		{
			// Cancellation is checked before anything is sent, so a call that is already cancelled
			// writes nothing.
			cancellationToken.ThrowIfCancellationRequested();

			Log.TraceFormat("Request {0}: sending invocation request message", channel.Id);

			// The route carries the action reference and the host application; the input bytes go
			// unchanged alongside the input message reference.
			var invocationRequestMessage = new ActionInvocationRequestMessage
			{
				InputMessageData = _inputMessage,
				InputMessageReference = _metadata.Action.InputMessageReference.ToDto(),
				Route = new RouteMessage
				{
					ActionReference = _metadata.Action.Reference.ToDto(),
					Application = _metadata.Host.ToDto()
				}
			};

			await channel.WriteMessage(invocationRequestMessage, cancellationToken);

			Log.TraceFormat("Request {0}: waiting for invocation response message", channel.Id);

			var invocationResponseMessage = await channel.ReadMessage<ActionInvocationResponseMessage>(cancellationToken);

			Log.TraceFormat("Request {0}: received invocation response message", channel.Id);

			return invocationResponseMessage.OutputMessageData;
		}
	}
}
