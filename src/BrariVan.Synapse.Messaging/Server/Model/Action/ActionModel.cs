/*
 * Drives action invocations through one InvocationContext per request. StartInvocationAsync builds
 * a context for an incoming IAction, registers it in the request model under the request Id and
 * hands the request to it. CompleteInvocationAsync finds that same context by the result's Id and
 * feeds the result into it. The two calls share state only through _requestModel, so a result can
 * be matched only after its start call has registered the context.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.Server.Exception;
using BrariVan.Synapse.Messaging.Server.Model.Context;
using BrariVan.Synapse.Messaging.Server.Model.PointToPoint;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Model.Request.Action;
using BrariVan.Synapse.Messaging.Server.Settings;
using BrariVan.Synapse.Threading;

namespace BrariVan.Synapse.Messaging.Server.Model.Action
{
    internal sealed class ActionModel : IActionModel
    {
        private static readonly ILog Logger = LogManager.GetLogger<ActionModel>();
        /// <summary>
        /// Already completed task whose result is the default Response. It is returned when a
        /// result has no matching context, so the caller gets no response rather than an exception.
        /// </summary>
        private static readonly Task<Response> NullTask = Task.FromResult(default(Response));
        private readonly IApplicationControlModel _applicationControlModel;
        private readonly IConsistencyModel _consistencyModel;
        private readonly IMetadataModel _metadataModel;
        private readonly IRequestModel _requestModel;
        private readonly IMessagingServerSettings _settings;
        private readonly ITimeoutManager _timeoutManager;
        private readonly TaskFactory _taskFactory;

        public ActionModel(TaskScheduler scheduler, 
            IConsistencyModel consistencyModel, 
            IMetadataModel metadataModel,
            IMessagingServerSettings settings, 
            ITimeoutManager timeoutManager,
            IApplicationControlModel applicationControlModel,
            IRequestModel requestModel)
        {
            // The factory is used only to carry the scheduler into each InvocationContext.
            _taskFactory = new TaskFactory(scheduler);
            _consistencyModel = consistencyModel;
            _metadataModel = metadataModel;
            _settings = settings;
            _timeoutManager = timeoutManager;
            _applicationControlModel = applicationControlModel;
            _requestModel = requestModel;
        }

        public Task<Response> StartInvocationAsync(IAction request, IApplicationConnection applicationConnection)
        {
            InvocationContext context;
            try
            {
                Logger.InfoFormat("Starting Action Invocation for request {0}", request.Id);
                context = new InvocationContext(
                    request.Id,
                    request,
                    applicationConnection,
                    _consistencyModel,
                    _settings,
                    _applicationControlModel,
                    _metadataModel,
                    _timeoutManager,
                    _taskFactory.Scheduler);
                
                // Registering under request.Id is what lets CompleteInvocationAsync find this
                // context later by the same Id.
                _requestModel.Add(context);
            }
            catch (System.Exception exception)
            {
                // Any failure while building or registering the context is logged and rethrown as
                // ServerModelException carrying the full exception text. Failures from Process
                // below sit outside the try and are not wrapped.
                var e = new ServerModelException(exception.ToString());
                Logger.Error(exception);
                throw e;
            }

            var runtimeRequest = new Request.Request(applicationConnection, request);
            return context.Process(runtimeRequest);
        }

        public Task<Response> CompleteInvocationAsync(IActionResult response, IApplicationConnection connection)
        {
            // The lookup uses the result's Id, which must equal the Id of the request that started
            // the invocation.
            if (!_requestModel.TryGet(response.Id, out var context))
            {
                Logger.WarnFormat("Cannot process {0}. Context Id {1} is not found", response.GetType(), response.Id);
                return NullTask;
            }

            var runtimeRequest = new Request.Request(connection, response);
            return context.Process(runtimeRequest);
        }
    }
}
