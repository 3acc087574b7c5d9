/*
 * Controls a mission-control component and inherits a crash event from
 * IInternalComponentCrashReporter. Initialize takes progress, a cancellation token and an optional
 * restoreLayout flag that defaults to true. Initialized is a task that callers can await, and Kill
 * and Shutdown are two separate asynchronous stops.
 */
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using System.Threading;
using System.Threading.Tasks;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    public interface IDesktopShellMissionControl : IInternalComponentCrashReporter
    {
        bool IsRunning { get; }
        bool CanBeRestarted { get; }
        IMissionControlForToolbarServiceFacade MissionControlHandle { get; }
        Task Initialized { get; }

        Task Initialize(
            System.IProgress<IProgressStatus> progress,
            CancellationToken cancellationToken,
            bool restoreLayout = true);

        Task Kill();
        Task Shutdown();
    }
}
