/*
 * Receives notice, keyed by integer browser id, when a browser is removed.
 */
using System.Collections.Concurrent;

namespace BrariVan.Synapse.WebBrowser.Transport.EventSource
{
    public interface IEventSourceSessionHolder
    {
        void OnRemoveBrowser(int browserId);
    }
}
