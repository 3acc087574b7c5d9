/*
 * Creates hosted actions and streaming hosted actions from typed delegates. It passes the same
 * serializer and type mapper, received once in the constructor, to every instance it creates. The
 * generic type arguments are inferred from the delegate, so each call yields an adapter closed
 * over that delegate's message types.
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
			return new HostedAction<TIn, TOut>(actionReference, actionMethod, _messageSerializer, _messageTypeMapper);
		}

		/// <summary>
		/// Streaming counterpart of CreateHostedAction. It expects an
		/// IObservable&lt;TOut&gt;-returning delegate and builds a HostedStreamingAction.
		/// </summary>
		public IHostedStreamingAction CreateHostedStreamingAction<TIn, TOut>(ActionReference actionReference, Func<TIn, IInvocationContext, IObservable<TOut>> actionMethod)
		{
			return new HostedStreamingAction<TIn, TOut>(actionReference, actionMethod, _messageSerializer, _messageTypeMapper);
		}
	}
}
