/*
 * Outgoing next-value notice; the script transport passes its payload as a quoted string to
 * pushNotificationManager.onNext.
 */
namespace BrariVan.Synapse.WebBrowser.Transport.Message
{
    public sealed class OnNextNotificationMessage : BaseOutputtMessage, IResponseMessage
    {
        public OnNextNotificationMessage(string contextId, string payload)
            : base(contextId, payload)
        {
        }

        public void Accept(IResponseMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
