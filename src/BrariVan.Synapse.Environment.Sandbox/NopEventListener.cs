/*
 * Event listener that ignores all four notifications about apps connecting and disconnecting and
 * requests starting and ending.
 */
using BrariVan.Synapse.Environment.Environment;
using BrariVan.Synapse.Environment.Environment.Events;

namespace BrariVan.Synapse.Environment.Sandbox
{
    public class NopEventListener : IEventListener
    {
        public void AppConnected(AppConnectedEventArgs args)
        {
        }

        public void AppDisconnected(AppDisconnectedEventArgs args)
        {
        }

        public void RequestStarted(RequestStartedEventArgs args)
        {
        }

        public void RequestEnded(RequestEndedEventArgs args)
        {
        }
    }
}
