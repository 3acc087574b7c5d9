/*
 * Incoming log request that adds a level and a stack trace to the id and payload.
 */
namespace BrariVan.Synapse.WebBrowser.Transport.Message
{
    public sealed class LogRequestMessage : BaseRequestMessage
    {
        /// <summary>
        /// Level and stackTrace are not compared by BaseRequestMessage.Equals, so two logs that
        /// differ only in these fields are equal.
        /// </summary>
        public LogRequestMessage(string id, string payload, LogLevel level, string stackTrace)
            : base(id, payload)
        {
            this.Level = level;
            this.StackTrace = stackTrace;
        }

        public LogLevel Level { get; }

        public string StackTrace { get; }

        public override void Accept(IRequestMessageVisitor visitor) {
            visitor.Visit(this);
        }
    }
}
