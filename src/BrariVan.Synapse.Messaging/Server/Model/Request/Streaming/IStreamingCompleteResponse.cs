namespace BrariVan.Synapse.Messaging.Server.Model.Request.Streaming
{
    /// <summary>
    /// The stream with this id has completed.
    /// </summary>
    internal interface IStreamingCompleteResponse : ITransit
    {
    }
}
