namespace BrariVan.Synapse.Messaging.Server.Model.Request.Streaming
{
    /// <summary>
    /// The subscription to the stream with this id is in place.
    /// </summary>
    internal interface IStreamingSubscriptionResponse : ITransit
    {
    }
}
