/*
 * Runs startup asynchronously against a ToolbarContext, with a PerfMonitor passed in by the
 * caller.
 */
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.Instrumentation;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Lite.Workflow.Startup
{
    public interface IStartupWorkflow
    {
        Task Perform(ToolbarContext context, PerfMonitor startupPerfMonitor);
    }
}
