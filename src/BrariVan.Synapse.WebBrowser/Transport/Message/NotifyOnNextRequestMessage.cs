/*
 * Incoming on-next notification; it stores an id and payload and dispatches to the visitor's
 * matching Visit overload.
 */
namespace BrariVan.Synapse.WebBrowser.Transport.Message
{
    public sealed class NotifyOnNextRequestMessage : BaseRequestMessage
    {
        public NotifyOnNextRequestMessage(string id, string payload)
            : base(id, payload)
        {
        }

        public override void Accept(IRequestMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
