/*
 * Incoming request to dispose an earlier request; it carries only an id and payload and dispatches
 * to the visitor's matching overload.
 */
namespace BrariVan.Synapse.WebBrowser.Transport.Message
{
    public sealed class DisposeRequestRequestMessage : BaseRequestMessage
    {
        public DisposeRequestRequestMessage(string id, string payload)
            :base(id, payload)
        {
        }

        public override void Accept(IRequestMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
