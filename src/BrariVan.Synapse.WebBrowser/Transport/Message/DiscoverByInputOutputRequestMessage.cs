/*
 * Incoming discover-by-input-and-output request; it stores an id and payload and dispatches to the
 * visitor's matching Visit overload.
 */
namespace BrariVan.Synapse.WebBrowser.Transport.Message {
    public sealed class DiscoverByInputOutputRequestMessage : BaseRequestMessage {
        public DiscoverByInputOutputRequestMessage(string id, string payload) : base(id, payload) {
        }

        public override void Accept(IRequestMessageVisitor visitor) {
            visitor.Visit(this);
        }
    }
}
