/*
 * Outgoing message carrying a context id and a string payload, dispatched through a visitor.
 */
namespace BrariVan.Synapse.WebBrowser.Transport.Message
{
    public interface IResponseMessage
    {
        string ContextId { get; }

        string Payload { get; }

        void Accept(IResponseMessageVisitor visitor);
    }
}
