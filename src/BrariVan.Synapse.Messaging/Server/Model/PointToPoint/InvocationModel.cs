/*
 * Runs point-to-point action invocations by pairing each IActionInvocationRequest with an
 * InvocationContext. StartActionInvocationAsync creates the context, registers it under the
 * request Id, then processes the request in it. CompleteActionInvocationAsync looks the context up
 * by the response Id and processes the response in that same context. The request model is the
 * only state the two methods share, so a response is matched only if its start call registered a
 * context first.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.Server.Exception;
using BrariVan.Synapse.Messaging.Server.Model.Context;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Model.Request.PointToPoint;
using BrariVan.Synapse.Messaging.Server.Settings;
using BrariVan.Synapse.Threading;

namespace BrariVan.Synapse.Messaging.Server.Model.PointToPoint
{
    internal sealed class InvocationModel : IInvocationModel
    {
        private static readonly ILog Logger = LogManager.GetLogger<InvocationModel>();
        /// <summary>
        /// Completed task with the default Response result, used when a response cannot be matched
        /// to a context.
        /// </summary>
        private static readonly Task<Response> NullTask = Task.FromResult(default(Response));
        private readonly IApplicationControlModel _applicationControlModel;
        private readonly IConsistencyModel _consistencyModel;
        private readonly IMessagingServerSettings _settings;
        private readonly ITimeoutManager _timeoutManager;
        private readonly TaskFactory _taskFactory;
        private readonly IMetadataModel _metadataModel;
        private readonly IRequestModel _requestModel;

        public InvocationModel(TaskScheduler scheduler,
            IMetadataModel metadataModel,
            IConsistencyModel consistencyModel,
            IMessagingServerSettings settings,
            ITimeoutManager timeoutManager,
            IApplicationControlModel applicationControlModel,
            IRequestModel requestModel)
        {
            // Only the factory's scheduler is used; it is passed on to each context.
            _taskFactory = new TaskFactory(scheduler);
            _consistencyModel = consistencyModel;
            _settings = settings;
            _timeoutManager = timeoutManager;
            _applicationControlModel = applicationControlModel;
            _requestModel = requestModel;
            _metadataModel = metadataModel;
        }

        public Task<Response> StartActionInvocationAsync(IActionInvocationRequest request, IApplicationConnection applicationConnection)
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

                // Adding the context before processing means a response for this Id can be found
                // by CompleteActionInvocationAsync.
                _requestModel.Add(context);
            }
            catch (System.Exception exception)
            {
                // Construction or registration errors are logged and rethrown as
                // ServerModelException with the original exception's full text. Errors raised by
                // Process are passed through unwrapped.
                var e = new ServerModelException(exception.ToString());
                Logger.Error(exception);
                throw e;
            }

            var runtimeRequest = new Request.Request(applicationConnection, request);
            return context.Process(runtimeRequest);
        }

        public Task<Response> CompleteActionInvocationAsync(IActionInvocationResponse response,
            IApplicationConnection connection)
        {
            // An unknown Id, such as a response for an invocation never started here, is logged as
            // a warning and yields NullTask instead of an error.
            if (!_requestModel.TryGet(response.Id, out var context))
            {
                Logger.WarnFormat(
                    $"Cannot process {response.GetType()}. Context Id {response.Id} is not found");
                return NullTask;
            }

            var runtimeRequest = new Request.Request(connection, response);
            return context.Process(runtimeRequest);
        }
    }
}
