namespace BrariVan.Synapse.Messaging.Server.Model.Request
{
    /// <summary>
    /// A model message that arrives from a connection.
    /// </summary>
    internal interface IRequest
    {
    }
}
