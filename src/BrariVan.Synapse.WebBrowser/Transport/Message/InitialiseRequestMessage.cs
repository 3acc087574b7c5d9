/*
 * Initialise request with a fixed id and payload of "_", so any two instances compare equal under
 * BaseRequestMessage.Equals.
 */
namespace BrariVan.Synapse.WebBrowser.Transport.Message
{
    public sealed class InitialiseRequestMessage : BaseRequestMessage
    {
        public InitialiseRequestMessage()
            : base("_", "_")
        {
        }

        public override void Accept(IRequestMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
