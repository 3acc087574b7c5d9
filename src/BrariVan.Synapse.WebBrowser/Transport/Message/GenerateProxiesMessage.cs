/*
 * Outgoing message whose payload becomes the quoted string argument of the context's
 * generateProxies call in the script transport.
 */
namespace BrariVan.Synapse.WebBrowser.Transport.Message
{
    public sealed class GenerateProxiesMessage : BaseOutputtMessage, IResponseMessage
    {
        public GenerateProxiesMessage(string contextId, string payload)
            : base(contextId, payload)
        {
        }

        public void Accept(IResponseMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
