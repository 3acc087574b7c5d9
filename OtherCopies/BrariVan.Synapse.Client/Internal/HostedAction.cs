/*
 * Adapts a typed request-response delegate to a byte-array interface. Each call deserializes the
 * request, awaits the delegate and serializes its result. The metadata is fixed at construction by
 * mapping TIn and TOut to message references, so constructing with an unmapped type fails.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Synapse.Client.Serialization;

namespace BrariVan.Synapse.Client.Internal
{
	internal class HostedAction<TIn, TOut> : IHostedAction
	{
		private readonly Func<TIn, IInvocationContext, Task<TOut>> _action;
		private readonly IMessageSerializer _messageSerializer;

		public HostedAction(ActionReference actionReference, Func<TIn, IInvocationContext, Task<TOut>> action, IMessageSerializer messageSerializer, IMessageTypeMapper messageTypeMapper)
		{
			_action = action;
			_messageSerializer = messageSerializer;
			Metadata = new ActionMetadata(actionReference, messageTypeMapper.Map(typeof (TIn)), messageTypeMapper.Map(typeof (TOut)), ActionKind.RequestResponse);
		}

		public ActionMetadata Metadata { get; private set; }

		public async Task<byte[]> Invoke(byte[] message, IInvocationContext invocationContext)
		{
			// Any deserialization failure or exception from the delegate propagates out of the
			// returned task, and nothing is serialized in that case.
			TOut result = await _action(_messageSerializer.Deserialize<TIn>(message), invocationContext);
			return _messageSerializer.Serialize(result);
		}
	}
}
