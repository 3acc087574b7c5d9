/*
 * Holds a locally hosted streaming handler, a function from one input message and an invocation
 * context to an observable of outputs, along with the serializer and the action's metadata.
 */
using System;
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Synapse.Client.Serialization;
using JetBrains.Annotations;
using Common.Logging;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;

namespace BrariVan.Synapse.Client.Internal
{
    internal class HostedStreamingAction<TIn, TOut> : IHostedStreamingAction
    {
        private readonly Func<TIn, IInvocationContext, IObservable<TOut>> _action;
        [NotNull] private readonly IMessageSerializer _messageSerializer;

        public HostedStreamingAction(
            [NotNull] ActionReference actionReference,
            [NotNull] Func<TIn, IInvocationContext, IObservable<TOut>> action,
            [NotNull] IMessageSerializer messageSerializer,
            [NotNull] IMessageTypeMapper messageTypeMapper)
        {
            _action = action;
            _messageSerializer = messageSerializer;
            // Metadata is built once here from the mapped input and output types and marked
            // request-streaming; the type mapper is not kept after construction.
            Metadata = new ActionMetadata(actionReference, messageTypeMapper.Map(typeof(TIn)), messageTypeMapper.Map(typeof(TOut)), ActionKind.RequestStreaming);
        }

        public ActionMetadata Metadata
        {
            get; private set;
        }
    }
}
