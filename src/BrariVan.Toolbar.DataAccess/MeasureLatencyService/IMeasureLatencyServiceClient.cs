/*
 * Sends one asynchronous ping as a latency call.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.MeasureLatencyService
{
    public interface IMeasureLatencyServiceClient
    {
        Task PingAsync();
    }
}
