/*
 * Payload-free internal event marking shutdown; it only dispatches itself to a visitor.
 */
namespace GarlaTro.Magneto.Model.Event
{
    internal sealed class OnInternalShutdownEvent : ISplashInternalEvent
    {
        public void Accept(ISplashInternalEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
