/*
 * Runs an app from a launch message and returns the running application. It takes progress
 * reporting, cancellation and a performance monitor in a single call.
 */
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Instrumentation;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public interface IApplicationRunner
    {
        Task<IRunningApplication> Run(ILaunchMessage launchMessage, System.IProgress<IProgressStatus> progress, CancellationToken cancellationToken, IPerformanceMonitor perfMonitor);
    }
}
