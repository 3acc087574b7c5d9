namespace BrariVan.Synapse.Messaging.Server.Model.Request.Streaming
{
    /// <summary>
    /// Asks to dispose the stream with this id.
    /// </summary>
    internal interface IStreamingDisposeRequest : ITransit
    {
    }
}
