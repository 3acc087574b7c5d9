/*
 * Incoming dispose request; it stores an id and payload and dispatches to the visitor's matching
 * Visit overload.
 */
namespace BrariVan.Synapse.WebBrowser.Transport.Message
{
    public sealed class DisposeRequestMessage : BaseRequestMessage
    {
        public DisposeRequestMessage(string id, string payload)
            : base(id, payload)
        {
        }

        public override void Accept(IRequestMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
