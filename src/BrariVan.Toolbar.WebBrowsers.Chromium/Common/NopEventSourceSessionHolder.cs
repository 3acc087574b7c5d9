/*
 * An IEventSourceSessionHolder whose browser-removal notification does nothing with the given id.
 */
using BrariVan.Synapse.WebBrowser.Transport.EventSource;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    public sealed class NopEventSourceSessionHolder : IEventSourceSessionHolder
    {
        public void OnRemoveBrowser(int browserId)
        {
            // nop
        }
    }
}
