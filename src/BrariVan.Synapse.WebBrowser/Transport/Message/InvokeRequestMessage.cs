/*
 * Incoming invoke request; it stores an id and payload and dispatches to the visitor's matching
 * Visit overload.
 */
namespace BrariVan.Synapse.WebBrowser.Transport.Message {
    public sealed class InvokeRequestMessage : BaseRequestMessage {
        public InvokeRequestMessage(string id, string payload)
            : base(id, payload) {
        }

        public override void Accept(IRequestMessageVisitor visitor) {
            visitor.Visit(this);
        }
    }
}
