/*
 * Incoming on-error notification; it carries only an id and payload and routes itself to the
 * visitor's matching Visit overload.
 */
namespace BrariVan.Synapse.WebBrowser.Transport.Message
{
    public sealed class NotifyOnErrorRequestMessage : BaseRequestMessage
    {
        public NotifyOnErrorRequestMessage(string id, string payload)
            : base(id, payload)
        {
        }

        public override void Accept(IRequestMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
