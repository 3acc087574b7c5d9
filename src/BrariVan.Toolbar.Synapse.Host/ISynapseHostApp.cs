/*
 * Asynchronous hooks for preparing shutdown and flushing events.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Synapse.Host
{
    interface ISynapseHostApp
    {
        Task PrepareToShutdown();
        Task FlushEvents();
    }
}
