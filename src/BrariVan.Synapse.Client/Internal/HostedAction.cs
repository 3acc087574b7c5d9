/*
 * Wraps a typed async delegate as a hosted action that takes and returns bytes. Message references
 * for TIn and TOut are mapped in the constructor, so a type the mapper rejects fails when the
 * action is created rather than when it is first called.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Synapse.Client.Serialization;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Internal
{
	internal class HostedAction<TIn, TOut> : IHostedAction
	{
		private readonly Func<TIn, IInvocationContext, Task<TOut>> _action;
		private readonly IMessageSerializer _messageSerializer;

		public HostedAction(ActionReference actionReference, Func<TIn, IInvocationContext, Task<TOut>> action, IMessageSerializer messageSerializer,
			IMessageTypeMapper messageTypeMapper)
		{
			_action = action;
			_messageSerializer = messageSerializer;
			Metadata = new ActionMetadata(actionReference,
				messageTypeMapper.Map(typeof(TIn)),
				messageTypeMapper.Map(typeof(TOut)),
				ActionKind.Action);
		}

		[UsedImplicitly]
		public ActionMetadata Metadata { get; private set; }

		public async Task<byte[]> Invoke(byte[] message, IInvocationContext invocationContext)
		{
			// Deserializes the input, awaits the delegate, then serializes its result.
			return
				_messageSerializer.Serialize(
					await _action(_messageSerializer.Deserialize<TIn>(message), invocationContext));
		}
	}
}
