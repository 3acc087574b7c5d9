using System;
using System.Reactive.Linq;
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Synapse.Client.Serialization;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Internal
{
	/// <summary>
	/// Only the delegate and metadata are stored here; the kind is fixed to Stream, which lets
	/// discovery tell it apart from a plain action.
	/// </summary>
	internal class HostedStreamingAction<TIn, TOut> : IHostedStreamingAction
	{
		private readonly Func<TIn, IInvocationContext, IObservable<TOut>> _action;
		private readonly IMessageSerializer _messageSerializer;

		public HostedStreamingAction(ActionReference actionReference,
			Func<TIn, IInvocationContext, IObservable<TOut>> action,
			IMessageSerializer messageSerializer,
			IMessageTypeMapper messageTypeMapper)
		{
			_action = action;
			_messageSerializer = messageSerializer;
			Metadata = new ActionMetadata(actionReference,
				messageTypeMapper.Map(typeof(TIn)),
				messageTypeMapper.Map(typeof(TOut)),
				ActionKind.Stream);
		}

		[UsedImplicitly]
		public ActionMetadata Metadata { get; private set; }

		public IObservable<byte[]> Invoke(byte[] message, IInvocationContext invocationContext)
		{
			// As in HostedAction: the input is deserialized before the delegate runs, and each
			// item of the reply stream is serialized on its way out.
			return _action(_messageSerializer.Deserialize<TIn>(message), invocationContext)
				.Select(x => _messageSerializer.Serialize(x));
		}
	}
}
