/*
 * Event kinds; ConnectionOpened is the only one defined.
 */
namespace BrariVan.Synapse.WebBrowser.Transport.Message
{
    public enum EventType
    {
        ConnectionOpened
    }
}
