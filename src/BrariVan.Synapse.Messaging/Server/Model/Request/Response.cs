/*
 * Pairs an outgoing transit model with the messaging connection that should receive it; the second
 * constructor takes an application connection and stores its Connection, so a null argument throws
 * NullReferenceException.
 */
using System.Diagnostics.CodeAnalysis;
using BrariVan.Synapse.Messaging.Server.Connection;

namespace BrariVan.Synapse.Messaging.Server.Model.Request
{
    [ExcludeFromCodeCoverage]
    internal sealed class Response
    {
        public Response(IMessagingConnection target, ITransit model)
        {
            Target = target;
            Model = model;
        }

        public Response(IApplicationConnection target, ITransit model)
            : this(target.Connection, model)
        {
        }

        public IMessagingConnection Target { get; private set; }

        public ITransit Model { get; private set; }
    }
}
