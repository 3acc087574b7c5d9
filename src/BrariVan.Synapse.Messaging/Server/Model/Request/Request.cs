/*
 * Immutable pair of a transit model and the messaging connection it came from. The second
 * constructor unwraps an application connection to its underlying messaging connection, so Source
 * always holds the raw connection.
 */
using System.Diagnostics.CodeAnalysis;
using BrariVan.Synapse.Messaging.Server.Connection;

namespace BrariVan.Synapse.Messaging.Server.Model.Request
{
    [ExcludeFromCodeCoverage]
    internal sealed class Request
    {
        public Request(IMessagingConnection source, ITransit model)
        {
            Source = source;
            Model = model;
        }

        public Request(IApplicationConnection connection, ITransit model) : this(connection.Connection, model)
        { }

        public IMessagingConnection Source { get; private set; }

        public ITransit Model { get; private set; }
    }
}
