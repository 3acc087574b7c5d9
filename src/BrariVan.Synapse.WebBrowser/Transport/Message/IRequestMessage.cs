/*
 * Incoming message with an id and a string payload, dispatched through IRequestMessageVisitor.
 */
namespace BrariVan.Synapse.WebBrowser.Transport.Message
{
    public interface IRequestMessage
    {
        string Id { get; }
        string Payload { get; }

        void Accept(IRequestMessageVisitor visitor);
    }
}
