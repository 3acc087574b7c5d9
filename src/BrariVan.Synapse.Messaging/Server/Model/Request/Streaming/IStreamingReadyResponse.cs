namespace BrariVan.Synapse.Messaging.Server.Model.Request.Streaming
{
    /// <summary>
    /// The host is ready to stream for the request with this id.
    /// </summary>
    internal interface IStreamingReadyResponse : ITransit
    {
    }
}
