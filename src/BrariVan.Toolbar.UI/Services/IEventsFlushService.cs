/*
 * Contract for flushing pending events; callers can await completion.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Services
{
    public interface IEventsFlushService
    {
        Task FlushEvents();
    }
}
