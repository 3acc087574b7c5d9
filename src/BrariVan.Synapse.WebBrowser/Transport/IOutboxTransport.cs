/*
 * Sends one response message asynchronously and returns a task to await.
 */
using System.Threading.Tasks;
using BrariVan.Synapse.WebBrowser.Transport.Message;

namespace BrariVan.Synapse.WebBrowser.Transport
{
    public interface IOutboxTransport
    {
        Task SendAsync(IResponseMessage message);
    }
}
