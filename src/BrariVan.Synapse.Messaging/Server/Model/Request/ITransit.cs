/*
 * Joins the request, model and response roles and dispatches itself to a visitor.
 */
namespace BrariVan.Synapse.Messaging.Server.Model.Request
{

    internal interface ITransit : IRequest, IModel, IResponse
    {
        void Accept(IModelTransitVisitor visitor);
    }
}
