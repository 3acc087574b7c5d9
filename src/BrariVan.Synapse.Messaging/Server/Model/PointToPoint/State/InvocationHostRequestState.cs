/*
 * Prepares an action invocation request for delivery to its target host. It stamps the source
 * instance as originator and validates the input data against the target's action metadata and
 * serialization. It then starts a timeout watch and stores the request as the context's response,
 * addressed to the target connection. The timeout subscription kept in the context is what
 * CompleteInvocationState disposes when a response arrives or a retry begins.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.Server.Exception;
using BrariVan.Synapse.Messaging.Server.Model.Context;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Model.Request.PointToPoint;
using BrariVan.Synapse.Messaging.Server.Model.State;
using BrariVan.Synapse.Messaging.Server.StateMachine;
using BrariVan.Synapse.StateMachine;
using BrariVan.Synapse.Threading;
using BrariVan.Synapse.Messaging.Server.Utility;

namespace BrariVan.Synapse.Messaging.Server.Model.PointToPoint.State
{
    internal class InvocationHostRequestState : IFiniteState
    {
        private static readonly ILog Logger = LogManager.GetLogger<InvocationHostRequestState>();

        private readonly IMetadataModel _metadataModel;
        private readonly IConsistencyModel _consistencyModel;
        private readonly ITimeoutManager _timeoutManager;
        /// <summary>
        /// Receives the text that describes an expired invocation; it is invoked from the timeout
        /// watch set up in Process.
        /// </summary>
        private readonly System.Action<string> _timeoutCallback;
        private readonly Transition _success;
        private readonly Transition _error;


        public InvocationHostRequestState(IMetadataModel metadataModel,
            IConsistencyModel consistencyModel,
            ITimeoutManager timeoutManager,
            System.Action<string> timeoutCallback,
            Transition success,
            Transition error)
        {
            _metadataModel = metadataModel;
            _consistencyModel = consistencyModel;
            _timeoutManager = timeoutManager;
            _timeoutCallback = timeoutCallback;
            _success = success;
            _error = error;
        }

        public Task<Transition> ExecuteAsync(IMachineContext machineContext)
        {
            Logger.Debug("Start processing");
            return TaskHelper.FromResult(Process(machineContext));
        }

        public override string ToString() => "[Invocation response state]";

        private Transition Process(IMachineContext machineContext)
        {
            if (!machineContext.ToInvocationContext(Logger, out var context))
            {
                return _error;
            }

            try
            {
                var request = context.Request.ToModel<IActionInvocationRequest>();
                var sourceConnection = context.Source;
                var targetConnection = context.Target;

                // The request is replaced by a copy naming the source application instance as
                // originator, and that copy is what gets checked and sent.
                request = request.CopyWithUpdatedOriginator(sourceConnection.ApplicationInstance);
                var targetApplication = targetConnection.ApplicationInstance.Application;
                // Metadata is looked up on the target application, since the input must match what
                // the target declares.
                var actionMetadata = _metadataModel.Metadata.GetAction(request.Action, targetApplication);
                _consistencyModel.CheckMessage(
                        targetApplication, 
                        actionMetadata.InputMessage, 
                        targetConnection.Settings.SerializationInfo, 
                        request.InputMessageData);
                // context.Timeout was set by InvocationRequestState from the action timeout
                // setting.
                var timeout = context.Timeout;
                // The lambda formats the value the watch hands back into the text passed to
                // _timeoutCallback. The subscription is stored so that a later state can stop the
                // watch.
                context.TimeoutSubscription = _timeoutManager.StartWatch(timeout,
                    timeoutFromArgs => _timeoutCallback.Invoke(
                        $"Invocation has not completed in the given timeout {timeoutFromArgs}"), timeout);
                Logger.Debug("Successfully processed. Switching to complete invocation state.");
                // The outgoing response targets the destination host and carries the re-stamped
                // copy rather than the original request.
                context.Response = new Response(targetConnection, request);
                return _success;
            }
            catch (System.Exception exception)
            {
                Logger.ErrorFormat("Failed to execute invocation response state for {0} request",
                    exception, context.Id);
                // Any failure in the steps above leaves an error response for the source
                // connection and takes the error transition.
                context.Response = exception.HandleException(context.Id, context.Source);
                return _error;
            }
        }
    }
}
