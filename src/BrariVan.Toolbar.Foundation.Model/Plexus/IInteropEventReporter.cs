/*
 * Declares recording of invocation events and an async flush of them.
 */
using Generated.Interop;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Plexus;

public interface IInteropEventReporter
{
    void OnInvocationEvent(InvocationEvent evt);
    Task FlushEvents();
}
