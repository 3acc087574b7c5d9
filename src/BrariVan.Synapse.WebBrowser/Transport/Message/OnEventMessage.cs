/*
 * Outgoing event notice that carries only an event type; the payload is always an empty string.
 */
namespace BrariVan.Synapse.WebBrowser.Transport.Message
{
    public sealed class OnEventMessage : BaseOutputtMessage, IResponseMessage
    {
        /// <summary>
        /// ScriptExecutionTransport accepts only ConnectionOpened and throws NotSupportedException
        /// for any other type.
        /// </summary>
        public OnEventMessage(string contextId, EventType eventType)
            : base(contextId, "")
        {
            this.EventType = eventType;
        }

        public EventType EventType { get; }

        public void Accept(IResponseMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
