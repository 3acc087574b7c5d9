/*
 * Records an invocation's target and originating application instances, the action, and the input
 * message reference with its raw data bytes.
 */
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model.Request
{
    internal interface IInvocationMetadata
    {
        IApplicationInstanceReference Target { get; }
        IApplicationInstanceReference Originator { get; }
        IActionReference Action { get; }
        IMessageReference InputMessage { get; }
        byte[] InputMessageData { get; }
    }
}
