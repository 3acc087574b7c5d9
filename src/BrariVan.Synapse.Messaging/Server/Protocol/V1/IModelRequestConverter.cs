/*
 * A transit visitor that also converts a transit into a byte array.
 */
using BrariVan.Synapse.Messaging.Server.Model.Request;

namespace BrariVan.Synapse.Messaging.Server.Protocol.V1
{
    internal interface IModelRequestConverter : IModelTransitVisitor
    {
        byte[] Convert(ITransit model);
    }
}
