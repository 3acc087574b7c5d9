/*
 * Callback type that reports how many bytes an asynchronous read returned and whether its message
 * is complete.
 */
namespace BrariVan.Synapse.Transport
{
    internal delegate void AsyncReadEndCallback(int bytesRead, bool isMessageComplete);
}
