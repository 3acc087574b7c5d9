/*
 * Outgoing error notice; the script transport passes its payload as a quoted string to
 * pushNotificationManager.onError.
 */
namespace BrariVan.Synapse.WebBrowser.Transport.Message
{
    public sealed class OnErrorNotificationMessage : BaseOutputtMessage, IResponseMessage
    {
        public OnErrorNotificationMessage(string contextId, string payload)
            : base(contextId, payload)
        {
        }

        public void Accept(IResponseMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
