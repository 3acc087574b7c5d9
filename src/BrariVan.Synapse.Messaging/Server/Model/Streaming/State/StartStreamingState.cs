/*
 * Handles the first message of a streaming flow. It reads the incoming streaming request, binds
 * the invocation context to the request id, resolves the target action's metadata through the
 * consistency model, and fills the context with the timeout, target reference and initial request.
 * On success the machine takes the success transition. Any exception is logged, turned into an
 * internal-error fault response when a context id can be read, and ends in the error transition.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Exceptions;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Model.Request.Streaming;
using BrariVan.Synapse.Messaging.Server.Model.State;
using BrariVan.Synapse.Messaging.Server.Settings;
using BrariVan.Synapse.Messaging.Server.StateMachine;
using BrariVan.Synapse.StateMachine;
using BrariVan.Synapse.Threading;
using BrariVan.Synapse.Messaging.Server.Utility;

namespace BrariVan.Synapse.Messaging.Server.Model.Streaming.State
{
    /// <summary>
    /// Represents message handling in Ready state of a process
    /// </summary>
    internal class StartStreamingState: IFiniteState
    {
        private static readonly ILog Logger = LogManager.GetLogger<StartStreamingState>();

        private readonly IConsistencyModel _consistencyModel;

        private readonly IMessagingServerSettings _settings;

        private readonly Transition _success;

        private readonly Transition _error;

        /// <summary>
        /// Constructor
        /// </summary>
        public StartStreamingState(
            IConsistencyModel consistencyModel,
            IMessagingServerSettings settings,
            Transition success,
            Transition error)
        {
            _consistencyModel = consistencyModel;
            _settings = settings;
            _success = success;
            _error = error;
        }

        public Task<Transition> ExecuteAsync(IMachineContext machineContext)
        {
            return TaskHelper.FromResult(Process(machineContext));
        }

        public override string ToString()
        {
            return "[Start streaming state]";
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
                Logger.DebugFormat(@"Context {0} started execution. Processing StartStreamingAsync", request.Id);

                // The id is set before any lookup so that the catch block can still address a
                // fault if metadata resolution or the streaming check fails.
                context.Id = request.Id;

                // Fill in required context data
                var origin = context.Source.ApplicationInstance.Application;
                var action = _consistencyModel.GetTargetActionMetadata(origin, request.Target.Application, request.Action);

                // Any exception thrown here or by the lookup above skips the rest of the setup and
                // ends in the catch block with the error transition.
                _consistencyModel.EnsureStreaming(action);
                
                // The per-action timeout from settings becomes context.Timeout, which the
                // host-request and data states later pass to their timeout watches.
                var timeoutMs = _settings.GetActionTimeoutMs(action);

                context.Timeout = TimeSpan.FromMilliseconds(timeoutMs);
                context.TargetReference = request.Target;
                // Keeps the opening request apart from context.Request, which later states read as
                // the message currently being handled.
                context.InitialRequest = context.Request;

                return _success;
            }
            catch (System.Exception exception)
            {
                Logger.Error("Failed to proceed. Switching to the fault state", exception);

                var id = Guid.Empty;
                
                // Reading context.Id is guarded so that a failure there cannot escape the catch
                // block. Only a non-empty id leads to a fault response; otherwise the error
                // transition is returned without one.
                SafeCall.Invoke(() =>
                {
                    id = context.Id;
                }, e => Logger.WarnFormat("Unable to get context id", e));

                if (id != Guid.Empty)
                {
                    context.Response = exception.HandleException(id, context.Source, FaultType.InternalError);
                }

                return _error;
            }
        }
        
    }
}
