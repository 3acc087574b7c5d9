/*
 * Fans a save-and-close request for one application instance out to all connected
 * IMissionControlAmbassadorObserver instances. The returned task completes when all their tasks
 * do, and a request made before Connect waits for it.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Magneto.MissionControl.AmbassadorIntegration;

namespace GarlaTro.Magneto.MissionControl
{
    internal sealed class MissionControlAmbassadorObserverSubject: BaseConnectableObservableSubject<IMissionControlAmbassadorObserver>, IMissionControlAmbassadorObserver
    {
        public MissionControlAmbassadorObserverSubject(TaskFactory taskFactory): base(taskFactory)
        {
            Guard.ArgumentIsNotNull(taskFactory, nameof(taskFactory));
        }

        public Task OnSaveAndClose(string applicationInstanceId)
        {
            return ExecuteAsync(observer => observer.OnSaveAndClose(applicationInstanceId));
        }
    }
}
