/*
 * Serves one incoming action invocation on a messaging channel. It reads an
 * ActionInvocationRequestMessage, finds the requested action on the IActionHost through the
 * route's action reference, and runs it on the thread pool with the raw input bytes and an
 * InvocationContext holding the originator. It then writes an ActionInvocationResponseMessage
 * carrying the output and the action's output message reference. The result type is Unit because
 * the work is the reply itself, not a returned value.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging;
using BrariVan.Synapse.Messaging.ProtocolV1;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal sealed class LocalActionInvocationHandler : MessagingHandlerBase<System.Reactive.Unit>
    {
        private static readonly ILog Log = LogManager.GetCurrentClassLogger();

        private readonly IActionHost _actionHost;

        public LocalActionInvocationHandler(IActionHost actionHost)
        {
            _actionHost = actionHost;
        }

        protected override ILog Logger
        {
            get
            {
                return Log;
            }
        }

        protected override async Task<System.Reactive.Unit> PerformCore(IMessagingChannel channel, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            Log.TraceFormat("Request {0}: reading request message", channel.Id);

            // ConfigureAwait(false) is used on each await, so continuations do not return to the
            // caller's synchronization context.
            var actionInvocationRequest = await channel.ReadMessage<ActionInvocationRequestMessage>(cancellationToken)
                .ConfigureAwait(false);

            var context = new InvocationContext(ProtocolDtoMapper.FromDto(actionInvocationRequest.Originator));

            Log.TraceFormat("Request {0}: invoking action implementation", channel.Id);

            var actionReference = ProtocolDtoMapper.FromDto(
                actionInvocationRequest.Route.ActionReference);

            var action = _actionHost.GetAction(actionReference);

            // If this await throws, the exception propagates and no response is written to the
            // channel.
            var output = await Task
                .Factory
                .ScheduleOnThreadPool(() => action.Invoke(actionInvocationRequest.InputMessageData, context), cancellationToken)
                .WithWaitCancellation(cancellationToken)
                .ConfigureAwait(false);

            Log.TraceFormat("Request {0}: writing response message", channel.Id);

            // The output reference comes from the action's own metadata, not from the request.
            var actionInvocationResponse = new ActionInvocationResponseMessage
            {
                OutputMessageData = output,
                OutputMessageReference = ProtocolDtoMapper.ToDto(action.Metadata.OutputMessageReference)
            };

            await channel.WriteMessage(actionInvocationResponse, cancellationToken)
                .ConfigureAwait(false);

            // Unit.Default only signals that the exchange finished.
            return System.Reactive.Unit.Default;
        }
    }
}
