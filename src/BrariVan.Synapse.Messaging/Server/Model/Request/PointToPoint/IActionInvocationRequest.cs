/*
 * Adds a method that returns an action invocation request whose originator is the given instance
 * reference.
 */
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model.Request.PointToPoint
{

    internal interface IActionInvocationRequest : IBaseInvocationRequest
    {
        IActionInvocationRequest CopyWithUpdatedOriginator(IApplicationInstanceReference originator);
    }

}
