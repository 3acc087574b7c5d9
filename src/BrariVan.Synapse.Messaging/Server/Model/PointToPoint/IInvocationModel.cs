/*
 * Runs point-to-point action invocation in two steps: starting it from the caller's request and
 * completing it from the responder's response. Each step receives the application connection the
 * message arrived on.
 */
using System.Threading.Tasks;
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Model.Request.PointToPoint;

namespace BrariVan.Synapse.Messaging.Server.Model.PointToPoint
{
    internal interface IInvocationModel
    {
        Task<Request.Response> StartActionInvocationAsync(IActionInvocationRequest request, IApplicationConnection connection);

        Task<Request.Response> CompleteActionInvocationAsync(IActionInvocationResponse response, IApplicationConnection connection);
    }
}
