/*
 * Outgoing completion notice; the script transport passes its payload as a quoted string to
 * pushNotificationManager.onCompleted.
 */
namespace BrariVan.Synapse.WebBrowser.Transport.Message
{
    public sealed class OnCompleteNotificationMessage : BaseOutputtMessage, IResponseMessage
    {
        public OnCompleteNotificationMessage(string contextId, string payload)
            : base(contextId, payload)
        {
        }

        public void Accept(IResponseMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
