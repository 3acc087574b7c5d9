/*
 * Describes a recurring job with its own asynchronously computed frequency, and a runner with a
 * synchronous start and an asynchronous stop.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Scheduler
{
    public interface IJob
    {
        Task Job();
        Task<System.TimeSpan> GetFrequency();
    }

    public interface IMissionControl
    {
        void Run();
        Task Stop();
    }
}
