namespace BrariVan.Synapse.Messaging.Server.Model.Request.Streaming
{
    /// <summary>
    /// The subscriber has processed the data of the stream with this id.
    /// </summary>
    internal interface IStreamingDataProcessedResponse : ITransit
    {
    }
}
