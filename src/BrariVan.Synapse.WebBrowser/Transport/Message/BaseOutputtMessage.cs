/*
 * Base for outgoing messages; carries the target context id and a payload string that the script
 * transport places into the generated call.
 */
namespace BrariVan.Synapse.WebBrowser.Transport.Message
{
    public abstract class BaseOutputtMessage
    {
        public BaseOutputtMessage(string contextId, string payload)
        {
            this.ContextId = contextId;
            this.Payload = payload;
        }

        public string ContextId { get; }

        public string Payload { get; }
    }
}
