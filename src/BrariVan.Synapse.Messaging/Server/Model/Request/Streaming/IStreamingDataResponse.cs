/*
 * Carries one streamed item as an output message reference and its raw bytes.
 */
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model.Request.Streaming
{
    internal interface IStreamingDataResponse : ITransit
    {
        IMessageReference OutputMessage { get; }
        byte[] OutputMessageData { get; }
    }

}
