/*
 * Creates hosted actions for a handler delegate and gives every one the same serializer and
 * message type mapper. The method called decides the kind. CreateHostedAction gives a
 * request-reply action built on a Task. CreateHostedStreamingAction gives a stream action built on
 * an IObservable whose items are each serialized.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Synapse.Client.Serialization;

namespace BrariVan.Synapse.Client.Internal
{
	internal class HostedActionFactory : IHostedActionFactory
	{
		private readonly IMessageTypeMapper _messageTypeMapper;

		private readonly IMessageSerializer _messageSerializer;

		public HostedActionFactory(IMessageSerializer messageSerializer, IMessageTypeMapper messageTypeMapper)
		{
			_messageSerializer = messageSerializer;
			_messageTypeMapper = messageTypeMapper;
		}

		public IHostedAction CreateHostedAction<TIn, TOut>(ActionReference actionReference, Func<TIn, IInvocationContext, Task<TOut>> actionMethod)
		{
			return new HostedAction<TIn, TOut>(actionReference, actionMethod,
				_messageSerializer, _messageTypeMapper);
		}

		public IHostedStreamingAction CreateHostedStreamingAction<TIn, TOut>(ActionReference actionReference, Func<TIn, IInvocationContext, IObservable<TOut>> actionMethod)
		{
			return new HostedStreamingAction<TIn, TOut>(actionReference, actionMethod,
				_messageSerializer, _messageTypeMapper);
		}
	}
}
