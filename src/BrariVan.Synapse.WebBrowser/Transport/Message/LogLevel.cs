/*
 * Severity levels Info, Warning and Error, in rising order.
 */
namespace BrariVan.Synapse.WebBrowser.Transport.Message
{
    public enum LogLevel
    {
        Info,
        Warning,
        Error
    }
}
