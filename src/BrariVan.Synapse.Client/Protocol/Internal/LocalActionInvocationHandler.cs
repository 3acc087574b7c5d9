/*
 * Serves one remote call of a locally hosted action over a messaging channel. It reads the
 * invocation request, finds the action in the action host by the route's action reference, and
 * runs it on the thread pool with the request's input data and a context built from the
 * originator. It then writes back a response with the output data. The steps run strictly in order
 * read, invoke, write, and the handler returns Unit because it produces no value of its own.
 */
using System;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.ProtocolV1;
using JetBrains.Annotations;
using Nito.AsyncEx;
using Nito.AsyncEx.Synchronous;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal sealed class LocalActionInvocationHandler : MessagingHandlerBase<Unit>
    {
        #region Static Fields

        private static readonly ILog Log = LogManager.GetLogger<LocalActionInvocationHandler>();

        #endregion


        #region Fields

        private readonly IActionHost _actionHost;

        #endregion


        #region Constructors

        public LocalActionInvocationHandler(IActionHost actionHost)
        {
            _actionHost = actionHost;
        }

        #endregion


        #region Override

        protected override ILog Logger
        {
            get { return Log; }
        }

        protected override async Task<Unit> PerformCore(IMessagingChannel channel, CancellationToken cancellationToken)
        {
            // Stops before any message is read if cancellation was requested already.
            cancellationToken.ThrowIfCancellationRequested();


            // Read action request message
            Log.TraceFormat("Request {0}: reading request message", channel.Id);

            var actionInvocationRequest = await channel.ReadMessage<ActionInvocationRequestMessage>(cancellationToken).ConfigureAwait(false);
            var context = new InvocationContext(actionInvocationRequest.Originator.FromDto());




            // Invoke local implementation
            Log.TraceFormat("Request {0}: invoking action implementation", channel.Id);

            var actionReference = actionInvocationRequest.Route.ActionReference.FromDto();
            var action = _actionHost.GetAction(actionReference);
            // The action runs on the thread pool so a blocking implementation does not hold this
            // handler's caller, and WithWaitCancellation lets the await end on cancellation
            // without waiting for the action itself to return.
            var outputData = await Task.Factory
                                       .ScheduleOnThreadPool(() => action.Invoke(actionInvocationRequest.InputMessageData, context), cancellationToken)
                                       .WithWaitCancellation(cancellationToken)
                                       .ConfigureAwait(false);




            // Write response message
            Log.TraceFormat("Request {0}: writing response message", channel.Id);

            // The output reference comes from the action's metadata, not from the request.
            var actionInvocationResponse = new ActionInvocationResponseMessage
                                           {
                                               OutputMessageData = outputData,
                                               OutputMessageReference = action.Metadata.OutputMessageReference.ToDto()
                                           };
            await channel.WriteMessage(actionInvocationResponse, cancellationToken).ConfigureAwait(false);




            return Unit.Default;
        }

        #endregion
    }
}
