/*
 * Startup entry contract: StartAsync takes the toolbar context and a performance monitor that
 * times startup.
 */
using BrariVan.Toolbar.Foundation.ToolbarContext;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Instrumentation;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService
{
    public interface IApplicationStartup
    {
        Task StartAsync(ToolbarContext toolbarContext, PerfMonitor startupPerfMonitor);
    }
}
