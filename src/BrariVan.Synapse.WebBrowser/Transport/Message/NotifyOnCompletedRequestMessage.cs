/*
 * Incoming on-completed notification; it stores an id and payload and routes itself to the
 * visitor's matching Visit overload.
 */
namespace BrariVan.Synapse.WebBrowser.Transport.Message
{
    public sealed class NotifyOnCompletedRequestMessage : BaseRequestMessage
    {
        public NotifyOnCompletedRequestMessage(string id, string payload)
            :base(id, payload)
        {
        }

        public override void Accept(IRequestMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
