/*
 * Defines the visitor that transits call back through Accept, with one Visit overload for each
 * transit kind: authentication, discovery requests and response, action invocation, streaming and
 * fault. Adding a transit kind means adding an overload here, and every implementation, such as
 * the request converter, must then handle it.
 */
using BrariVan.Synapse.Messaging.Server.Model.Authentication;
using BrariVan.Synapse.Messaging.Server.Model.Discovery;
using BrariVan.Synapse.Messaging.Server.Model.PointToPoint;
using BrariVan.Synapse.Messaging.Server.Model.Request.PointToPoint;
using BrariVan.Synapse.Messaging.Server.Model.Request.Streaming;
using BrariVan.Synapse.Messaging.Server.Model.Streaming;

namespace BrariVan.Synapse.Messaging.Server.Model.Request
{
    internal interface IModelTransitVisitor
    {
        void Visit(IAuthenticationRequest request);

        void Visit(IDiscoveryResponse response);

        void Visit(IDiscoverByActionRequest request);

        void Visit(IDiscoverByApplicationRequest request);

        void Visit(IDiscoverByParametersRequest request);

        void Visit(IActionInvocationResponse response);

        void Visit(IActionInvocationRequest response);

        void Visit(IStreamingCompleteResponse response);

        void Visit(IStreamingDataResponse response);

        void Visit(IStreamingReadyResponse response);

        void Visit(IStreamingSubscriptionResponse response);

        void Visit(IStreamingRequest response);

        void Visit(IStreamingDisposeRequest response);

        void Visit(IStreamingDataProcessedResponse response);

        /// <summary>
        /// Faults travel through the same visitor as every other transit.
        /// </summary>
        void Visit(IFaultMessage response);
    }
}
