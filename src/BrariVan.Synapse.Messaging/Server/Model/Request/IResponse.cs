namespace BrariVan.Synapse.Messaging.Server.Model.Request
{
    /// <summary>
    /// A model message that is sent to a connection.
    /// </summary>
    internal interface IResponse
    {
    }
}
