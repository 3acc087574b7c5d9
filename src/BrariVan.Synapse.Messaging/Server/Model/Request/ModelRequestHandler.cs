/*
 * Sends each incoming request to the part of the server model that handles that kind of message.
 * Handle builds a new RequestRouter for each request, bound to the server model and the request's
 * source connection. The message's Accept call then picks the matching Visit overload, and Handle
 * returns the task that overload stored in Result. Every overload except authentication first
 * resolves the source to an application connection, so a source that doesn't resolve can only
 * authenticate. Drop passes a connection straight to the server model.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Exception;
using BrariVan.Synapse.Messaging.Server.Model.Authentication;
using BrariVan.Synapse.Messaging.Server.Model.Discovery;
using BrariVan.Synapse.Messaging.Server.Model.Request.PointToPoint;
using BrariVan.Synapse.Messaging.Server.Model.Request.Streaming;

namespace BrariVan.Synapse.Messaging.Server.Model.Request
{
    internal class ModelRequestHandler : IModelRequestHandler
    {
        private readonly IServerModel _serverModel;

        public ModelRequestHandler(IServerModel serverModel)
        {
            _serverModel = serverModel;
        }

        public Task<Response> Handle(Request request)
        {
            // A new router for each call means no Result is shared between requests.
            var requestRouter = new RequestRouter(_serverModel, request.Source);
            // Double dispatch: the model calls back the Visit overload for its own interface type.
            // An exception thrown there, such as for an unauthenticated connection, leaves Handle
            // directly instead of as a faulted task.
            request.Model.Accept(requestRouter);
            return requestRouter.Result;
        }

        public void Drop(IMessagingConnection connection)
        {
            _serverModel.Drop(connection);
        }

        /// <summary>
        /// Visitor that holds one request's context. Each Visit overload stores in Result the task
        /// returned by the responsible sub-model.
        /// </summary>
        private class RequestRouter : IModelTransitVisitor
        {
            private readonly IServerModel _serverModel;
            private readonly IMessagingConnection _connection;

            public RequestRouter(IServerModel serverModel, IMessagingConnection connection)
            {
                _serverModel = serverModel;
                _connection = connection;
            }

            public Task<Response> Result { get; private set; }

            /// <summary>
            /// Resolved again on every read and never cached. A null from ResolveConnection means
            /// the connection is not authenticated, so the read throws ServerModelException instead
            /// of returning.
            /// </summary>
            private IApplicationConnection ApplicationConnection
            {
                get
                {
                    var applicationConnection = _serverModel.ResolveConnection(_connection);
                    if (applicationConnection != null)
                    {
                        return applicationConnection;
                    }

                    throw new ServerModelException(string.Format("Cannot process request due to connection {0} is not authenticated", _connection));
                }
            }

            public void Visit(IActionInvocationResponse response)
            {
                // Action responses complete an invocation, and action requests below start one.
                Result = _serverModel.InvocationModel.CompleteActionInvocationAsync(response, ApplicationConnection);
            }

            public void Visit(IActionInvocationRequest response)
            {
                Result = _serverModel.InvocationModel.StartActionInvocationAsync(response, ApplicationConnection);
            }

            public void Visit(IStreamingCompleteResponse response)
            {
                // Completion, data, ready, subscription and data-processed responses all go to
                // HandleStreamingResponseAsync. Stream requests and dispose requests use their own
                // start and complete calls.
                Result = _serverModel.StreamingModel.HandleStreamingResponseAsync(response, ApplicationConnection);
            }

            public void Visit(IStreamingDataResponse response)
            {
                Result = _serverModel.StreamingModel.HandleStreamingResponseAsync(response, ApplicationConnection);
            }
            public void Visit(IStreamingReadyResponse response)
            {
                Result = _serverModel.StreamingModel.HandleStreamingResponseAsync(response, ApplicationConnection);
            }

            public void Visit(IStreamingSubscriptionResponse response)
            {
                Result = _serverModel.StreamingModel.HandleStreamingResponseAsync(response, ApplicationConnection);
            }

            public void Visit(IStreamingRequest response)
            {
                Result = _serverModel.StreamingModel.StartStreamingAsync(response, ApplicationConnection);
            }

            public void Visit(IStreamingDisposeRequest response)
            {
                Result = _serverModel.StreamingModel.CompleteStreamingAsync(response, ApplicationConnection);
            }

            public void Visit(IStreamingDataProcessedResponse response)
            {
                Result = _serverModel.StreamingModel.HandleStreamingResponseAsync(response, ApplicationConnection);
            }

            public void Visit(IDiscoverByApplicationRequest request)
            {
                // All three discovery request kinds go to HandleDiscoveryRequestAsync with the
                // resolved connection.
                Result = _serverModel.DiscoveryModel.HandleDiscoveryRequestAsync(request, ApplicationConnection);
            }

            public void Visit(IDiscoverByActionRequest request)
            {
                Result = _serverModel.DiscoveryModel.HandleDiscoveryRequestAsync(request, ApplicationConnection);
            }

            public void Visit(IDiscoverByParametersRequest request)
            {
                Result = _serverModel.DiscoveryModel.HandleDiscoveryRequestAsync(request, ApplicationConnection);
            }

            public void Visit(IFaultMessage response)
            {
                // Fault messages are also accepted only from connections that resolve.
                Result = _serverModel.HandleFaultedAsync(response, ApplicationConnection);
            }

            public void Visit(IAuthenticationRequest request)
            {
                // This is the one overload that doesn't read ApplicationConnection, so it works
                // for a connection that can't be resolved yet. It passes the raw messaging
                // connection instead.
                Result = _serverModel.AuthenticationModel.AuthenticateApplicationAsync(_connection, request);
            }

            public void Visit(IDiscoveryResponse response)
            {
                // An incoming discovery response is rejected with ServerModelException, which
                // leaves Handle directly.
                NotSupported(response);
            }

            private static void NotSupported(IModel model)
            {
                // The message names the model's runtime class, not its interface.
                throw new ServerModelException(string.Format("{0} is not supported", model.GetType()));
            }
        }
    }
}
