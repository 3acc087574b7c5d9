/*
 * Fans entry point launch events out to an ambassador application controller and a toolbar
 * controller. The begin step awaits the two in a fixed order. End and fault notifications are
 * handed to the base class's Execute as a per-observer callback, after both observers were passed
 * to Connect in the constructor.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace GarlaTro.Magneto.MissionControl.AmbassadorIntegration
{
    internal sealed class BeginLaunchEntryPointSequenceHandler : BaseConnectableObservableSubject<IEntryPointObserver>,
                                                                 IEntryPointObserver
    {
        private readonly IEntryPointObserver _ambassadorApplicationController;
        private readonly IEntryPointObserver _toolbarController;

        public BeginLaunchEntryPointSequenceHandler(IEntryPointObserver ambassadorApplicationController,
                                                    IEntryPointObserver toolbarController,
                                                    TaskFactory backgroundTaskFactory)
            : base(backgroundTaskFactory)
        {
            _ambassadorApplicationController = ambassadorApplicationController;
            _toolbarController = toolbarController;
            // Connect receives the same two observers that the begin step calls directly.
            Connect(new[] { ambassadorApplicationController, toolbarController });
        }

        public async Task OnBeginLaunchEntryPointAsync(DesktopShellApplicationEntryPointInstanceDto descriptor, DesktopShellOpenReason reason)
        {
            // Sequential: the toolbar is told only after the ambassador controller's task
            // completes, and if that task faults, the exception propagates and the toolbar is not
            // called.
            await _ambassadorApplicationController.OnBeginLaunchEntryPointAsync(descriptor, reason).ConfigureAwait(false);
            await _toolbarController.OnBeginLaunchEntryPointAsync(descriptor, reason).ConfigureAwait(false);
        }

        public void OnEndLaunchEntryPoint(DesktopShellApplicationEntryPointInstanceDto descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));
            Execute(observer => observer.OnEndLaunchEntryPoint(descriptor));
        }

        public void OnFaultedEntryPoint(DesktopShellApplicationEntryPointInstanceDto descriptor, Exception error)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));
            Guard.ArgumentIsNotNull(error, nameof(error));
            Execute(observer => observer.OnFaultedEntryPoint(descriptor, error));
        }
    }
}
