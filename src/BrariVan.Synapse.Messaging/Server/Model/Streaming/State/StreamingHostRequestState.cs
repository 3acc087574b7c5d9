/*
 * Forwards the opening streaming request to the target application. It stamps the request with the
 * sender's application instance as originator, checks the input message against the target
 * application and its serialization info, and starts a timeout watch for the stream to be set up.
 * It then addresses the request to the target and returns the success transition. Any exception is
 * logged, answered with an internal-error fault for the source, and ends in the error transition.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Exceptions;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Model.Request.Streaming;
using BrariVan.Synapse.Messaging.Server.Model.State;
using BrariVan.Synapse.Messaging.Server.StateMachine;
using BrariVan.Synapse.StateMachine;
using BrariVan.Synapse.Threading;
using BrariVan.Synapse.Messaging.Server.Utility;

namespace BrariVan.Synapse.Messaging.Server.Model.Streaming.State
{
    /// <summary>
    /// Represents message handling in Host Request state of a process
    /// </summary>
    internal class StreamingHostRequestState: IFiniteState
    {
        private static readonly ILog Logger = LogManager.GetLogger<StreamingHostRequestState>();

        private readonly IConsistencyModel _consistencyModel;

        private readonly ITimeoutManager _timeoutManager;

        private readonly Action<string> _timeoutCallback;
        
        private readonly Transition _success;

        private readonly Transition _error;

        public StreamingHostRequestState(
            IConsistencyModel consistencyModel,
            ITimeoutManager timeoutManager,
            Action<string> timeoutCallback,
            Transition success,
            Transition error)
        {
            _consistencyModel = consistencyModel;
            _timeoutManager = timeoutManager;
            _timeoutCallback = timeoutCallback;
            _success = success;
            _error = error;
        }

        public Task<Transition> ExecuteAsync(IMachineContext machineContext)
        {
            return TaskHelper.FromResult(Process(machineContext));
        }

        public override string ToString()
        {
            return "[Streaming host request state]";
        }

        private Transition Process(IMachineContext machineContext)
        {
            if (!machineContext.ToInvocationContext(Logger, out var context))
            {
                return _error;
            }

            try
            {
                var request = context.Request.ToModel<IStreamingRequest>();

                Logger.DebugFormat("Processing request {0}", request.Id);

                // Fill in the request with sender app identity
                var source = context.Source;

                var target = context.Target;
                // The result replaces the local variable and is what gets forwarded;
                // context.Request itself is not reassigned here.
                request = request.CopyWithUpdatedOriginator(source.ApplicationInstance);

                var targetApplication = target.ApplicationInstance.Application;

                // The input message is checked against the receiving application, so a mismatch
                // throws before any watch is started or response is set.
                _consistencyModel.CheckMessage(targetApplication, request.InputMessage, target.Settings.SerializationInfo,
                    request.InputMessageData);

                // context.Timeout was filled from the action settings when streaming started, and
                // here it is passed to StartWatch both as the first and the last argument.
                var timeout = context.Timeout;

                // The subscription is kept on the context so a later state can dispose it; the
                // data-processed state does so before handling its message.
                context.TimeoutSubscription = _timeoutManager.StartWatch(timeout, t =>
                {
                    _timeoutCallback($"Streaming not established in a given timeframe {t}");
                }, timeout);

                context.Response = new Request.Response(target, request);

                return _success;
            }
            catch (System.Exception exception)
            {
                Logger.Error("Failed to proceed. Switching to the fault state", exception);

                // Unlike the start state, a fault response is built here whether or not the id
                // could be read.
                var id = Guid.Empty;

                SafeCall.Invoke(() =>
                {
                    id = context.Id;
                }, e =>
                {
                    Logger.WarnFormat("Unable to get context id", e);
                });

                context.Response = exception.HandleException(id, context.Source, FaultType.InternalError);

                return _error;
            }
        }
    }
}
