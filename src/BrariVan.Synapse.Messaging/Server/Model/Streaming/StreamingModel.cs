/*
 * Entry point for streaming messages from application connections. Starting a stream creates a
 * StreamingContext from the request id, registers it with the request model and feeds it the
 * opening request. Each later message (dispose, subscription, ready, complete, data and
 * data-processed) is wrapped with its connection and routed to the registered context matching the
 * message id. Messages with no registered context are logged and answered with a completed task
 * holding null.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Exceptions;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Model.Request.Streaming;
using BrariVan.Synapse.Messaging.Server.Settings;
using BrariVan.Synapse.Threading;

namespace BrariVan.Synapse.Messaging.Server.Model.Streaming
{
    /// <inheritdoc />
    internal class StreamingModel: IStreamingModel
    {
        #region Constants & Statics

        /// <summary>
        /// Shared completed task holding a null response, reused for every unmatched message
        /// instead of allocating a new one.
        /// </summary>
        private static readonly Task<Response> NullTask = Task.FromResult<Response>(null);

        private static readonly ILog Log = LogManager.GetLogger<StreamingModel>();

        #endregion

        #region Fields & Properties

        private readonly TaskFactory _taskFactory;

        private readonly IConsistencyModel _consistencyModel;

        private readonly IRequestModel _requestModel;

        private readonly IMetadataModel _metadataModel;

        private readonly IMessagingServerSettings _settings;

        private readonly IApplicationControlModel _applicationControlModel;

        private readonly ITimeoutManager _timeoutManager;

        #endregion

        #region Construction

        public StreamingModel(
            IMessagingServerSettings settings, 
            IApplicationControlModel applicationControlModel,
            IConsistencyModel consistencyModel, 
            IRequestModel requestModel, 
            IMetadataModel metadataModel,
            ITimeoutManager timeoutManager, 
            TaskScheduler scheduler)
        {
            // Only the factory's Scheduler is used, handed to each StreamingContext created below.
            _taskFactory = new TaskFactory(scheduler);
            _settings = settings;
            _applicationControlModel = applicationControlModel;
            _consistencyModel = consistencyModel;
            _requestModel = requestModel;
            _metadataModel = metadataModel;
            _timeoutManager = timeoutManager;
        }

        #endregion

        #region Methods

        /// <inheritdoc />
        public Task<Response> StartStreamingAsync(IStreamingRequest request, IApplicationConnection applicationConnection)
        {
            // The context is registered before processing starts, so replies carrying the same id
            // can find it through ProcessRequest.
            var context = CreateContext(request, applicationConnection);
            
            var internalRequest = new Request.Request(applicationConnection, request);

            return context.Process(internalRequest); 
        }

        /// <inheritdoc />
        public Task<Response> CompleteStreamingAsync(IStreamingDisposeRequest request, IApplicationConnection connection)
        {
            // Dispose requests, like all the replies below, go through the id lookup rather than
            // creating a context.
            var internalRequest = new Request.Request(connection, request);

            return ProcessRequest(internalRequest);
        }

        /// <inheritdoc />
        public Task<Response> HandleStreamingResponseAsync(IStreamingSubscriptionResponse response, IApplicationConnection connection)
        {
            var internalRequest = new Request.Request(connection, response);
            
            return ProcessRequest(internalRequest);
        }
        
        /// <inheritdoc />
        public Task<Response> HandleStreamingResponseAsync(IStreamingReadyResponse response, IApplicationConnection connection)
        {
            var internalRequest = new Request.Request(connection, response);
            
            return ProcessRequest(internalRequest);
        }
        
        /// <inheritdoc />
        public Task<Response> HandleStreamingResponseAsync(IStreamingCompleteResponse response, IApplicationConnection connection)
        {
            var internalRequest = new Request.Request(connection, response);
            
            return ProcessRequest(internalRequest);
        }
        
        /// <inheritdoc />
        public Task<Response> HandleStreamingResponseAsync(IStreamingDataResponse response, IApplicationConnection connection)
        {
            var internalRequest = new Request.Request(connection, response);
            
            return ProcessRequest(internalRequest);
        }
        
        /// <inheritdoc />
        public Task<Response> HandleStreamingResponseAsync(IStreamingDataProcessedResponse response, IApplicationConnection connection)
        {
            var internalRequest = new Request.Request(connection, response);
            
            return ProcessRequest(internalRequest);
        }

        /// <summary>
        /// Lookup is by request.Model.Id, so each later message must carry the id of the opening
        /// request. For example, a data response with id X reaches the context created for
        /// streaming request X, while an unknown id yields a null result rather than an exception.
        /// </summary>
        private Task<Response> ProcessRequest(Request.Request request)
        {
            if (!_requestModel.TryGet(request.Model.Id, out var context))
            {
                Log.WarnFormat($"Cannot process {request.Model.GetType()}. Context Id {request.Model.Id} is not found");
                return NullTask;
            }
            
            return context.Process(request);
        }

        private StreamingContext CreateContext(IBaseInvocationRequest request, IApplicationConnection source)
        {
            // Passes request.Id as the context's first argument, the same message id
            // ProcessRequest later looks contexts up by.
            var context = new StreamingContext(request.Id, request, source, _applicationControlModel,
                _consistencyModel, _metadataModel, _settings, _timeoutManager, _taskFactory.Scheduler);

            _requestModel.Add(context);

            return context;
        }

        #endregion
    }
}
