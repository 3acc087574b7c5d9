/*
 * Relays entry point launch events to connected IEntryPointObserver instances. The launch-start
 * call is asynchronous, and its task completes only when every observer's task has. The fault and
 * end calls are synchronous broadcasts that are recorded and replayed if raised before Connect,
 * whereas an early launch start waits for Connect.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace GarlaTro.Magneto.MissionControl
{
    internal sealed class EntryPointObserverSubject : BaseConnectableObservableSubject<IEntryPointObserver>, IEntryPointObserver
    {
        public EntryPointObserverSubject(TaskFactory taskFactory): base(taskFactory)
        {
            Guard.ArgumentIsNotNull(taskFactory, nameof(taskFactory));
        }

        public Task OnBeginLaunchEntryPointAsync(DesktopShellApplicationEntryPointInstanceDto descriptor, DesktopShellOpenReason reason)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));

            return ExecuteAsync(observer =>
            {
                return observer.OnBeginLaunchEntryPointAsync(descriptor, reason);
            });
        }

        public void OnFaultedEntryPoint(DesktopShellApplicationEntryPointInstanceDto descriptor, Exception error)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));
            // Both arguments are validated up front because the lambda captures them and may run
            // only later, during replay.
            Guard.ArgumentIsNotNull(error, nameof(error));

            Execute(observer =>
            {
                observer.OnFaultedEntryPoint(descriptor, error);
            });
        }

        public void OnEndLaunchEntryPoint(DesktopShellApplicationEntryPointInstanceDto descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));

            Execute(observer =>
            {
                observer.OnEndLaunchEntryPoint(descriptor);
            });
        }
    }
}
