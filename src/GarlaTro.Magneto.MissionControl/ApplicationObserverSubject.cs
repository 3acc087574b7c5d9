/*
 * Broadcasts application shutdown notifications to every connected IApplicationObserver by passing
 * each call through Execute, which records calls made before Connect and replays them once
 * observers attach. Because the subject also implements IApplicationObserver, callers hold a
 * single observer reference and the fan-out is hidden behind it.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace GarlaTro.Magneto.MissionControl
{
    internal sealed class ApplicationObserverSubject : BaseConnectableObservableSubject<IApplicationObserver>, IApplicationObserver
    {
        public ApplicationObserverSubject(TaskFactory taskFactory): base(taskFactory)
        {
            Guard.ArgumentIsNotNull(taskFactory, nameof(taskFactory));
        }

        public void OnBeginApplicationShutdown(DesktopShellApplicationInstanceDto descriptor)
        {
            // The descriptor is checked here, before Execute, so a null fails at the caller
            // instead of being recorded and surfacing only during replay.
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));

            Execute(observer =>
            {
                observer.OnBeginApplicationShutdown(descriptor);
            });
        }

        public void OnApplicationShutdown(DesktopShellApplicationInstanceDto descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));

            Execute(observer =>
            {
                observer.OnApplicationShutdown(descriptor);
            });
        }
    }
}
