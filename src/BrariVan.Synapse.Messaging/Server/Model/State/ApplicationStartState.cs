/*
 * Runs one step of an invocation state machine: it resolves, or launches, the target application
 * for a call. It looks up the requested action's metadata for its launch behaviour, then asks the
 * control model for a connection. The connection is stored on the shared context, the start count
 * is updated, and the callback is notified before the success transition. Exceptions become a
 * fault response to the source and the error transition.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.Server.Exception;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Model.Request.PointToPoint;

using BrariVan.Synapse.Messaging.Server.StateMachine;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.Extensions;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.StateMachine;

namespace BrariVan.Synapse.Messaging.Server.Model.State
{
    /// <summary>
    /// Resolves or launches the target application for an invocation and stores the connection in
    /// the context.
    /// </summary>
    internal class ApplicationStartState : IFiniteState
    {
        private static readonly ILog Logger = LogManager.GetLogger<ApplicationStartState>();

        private readonly IApplicationControlModel _controlModel;
        private readonly IMetadataModel _metadataModel;
        /// <summary>
        /// Receives each resolved connection, but only after context.Target has already been
        /// assigned.
        /// </summary>
        private readonly System.Action<IApplicationConnection> _targetResolvedCallback;
        private readonly Transition _success;
        private readonly Transition _error;

        public ApplicationStartState(IApplicationControlModel controlModel, IMetadataModel metadataModel, System.Action<IApplicationConnection> targetResolvedCallback, Transition success, Transition error)
        {
            _controlModel = controlModel;
            _targetResolvedCallback = targetResolvedCallback;
            _success = success;
            _error = error;
            _metadataModel = metadataModel;
        }

        public async Task<Transition> ExecuteAsync(IMachineContext machineContext)
        {
            IInvocationMachineContext context;
            // A wrong context type returns the error transition without setting a Response,
            // because context is null and the catch blocks below would dereference it.
            if (!machineContext.ToInvocationContext(Logger, out context))
            {
                return _error;
            }

            try
            {
                // Throws ServerModelException when the request model is not an
                // IBaseInvocationRequest; the general handler turns that into an InternalError
                // fault.
                var pointToPointRequest = context.Request.ToModel<IBaseInvocationRequest>();

                var source = context.Source.ApplicationInstance;
                var targetReference = context.TargetReference;
                var timeout = context.Timeout;

                // The action's launch behaviour decides how the connection request may start a new
                // instance.
                var action = _metadataModel.Metadata.GetAction(pointToPointRequest.Action, source.Application);

                // Bundles the caller's instance, the target reference, the context timeout and the
                // action's launch behaviour into one request to the control model.
                var connectionRequest = new ApplicationConnectionRequest(source, targetReference, timeout, action.GetLaunchBehaviour());
                Logger.DebugFormat("Requesting application connection: {0}", connectionRequest);
                var response = await _controlModel.ResolveConnectionAsync(connectionRequest).ConfigureAwait(false);
                var target = response.Connection;
                // Assigned before the start count and callback so that later states, and the log
                // line below, read the resolved connection from the context.
                context.Target = target;
                // Counting only new instances lets the subscription response state allow a single
                // restart retry.
                if (response.IsNewInstance)
                {
                    context.ApplicationStartCount++;
                }

                // Runs on every successful resolution, including the retry after a restart.
                _targetResolvedCallback.Invoke(target);

                Logger.DebugFormat("Resolved target application {0}", context.Target);
                return _success;
            }
            catch (ApplicationUnavailableException exception)
            {
                // The log wording depends on the unavailability kind, whereas the general handler
                // below chooses it from TargetReference.IsDefault.
                Logger.WarnFormat("Failed to {0} application {1}", exception.UnavailabilityKind == ApplicationUnavailabilityKind.LaunchFailed ? "start" : "find online", context.TargetReference);
                // The fault goes back to the source as RequestTargetUnavailable, so the caller
                // sees an unavailable target rather than a server error.
                context.Response = exception.HandleException(context.Id, context.Source, FaultType.RequestTargetUnavailable);
                return _error;
            }
            catch (System.Exception exception)
            {
                // For example, a default TargetReference logs "Failed to start application", and
                // any other reference logs "find online".
                Logger.ErrorFormat("Failed to {0} application {1}", exception, context.TargetReference.IsDefault ? "start" : "find online", context.TargetReference);
                // Every other exception, including the model cast failure, is reported to the
                // source as an InternalError fault.
                context.Response = exception.HandleException(context.Id, context.Source, FaultType.InternalError);
                return _error;
            }
        }

        public override string ToString()
        {
            return "[Application start state]";
        }
    }
}
