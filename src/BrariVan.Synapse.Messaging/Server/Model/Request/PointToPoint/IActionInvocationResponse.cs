/*
 * Carries an invocation's result as an output message reference and its raw bytes.
 */
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model.Request.PointToPoint
{

    internal interface IActionInvocationResponse : ITransit
    {
        IMessageReference OutputMessage { get; }
        byte[] MessageData { get; }
    }

}
