/*
 * Accepts request messages posted one at a time into an inbox.
 */
using BrariVan.Synapse.WebBrowser.Transport.Message;

namespace BrariVan.Synapse.WebBrowser.Transport.EventSource
{
    public interface IMessageInbox
    {
        void Post(IRequestMessage message);
    }
}
