/*
 * Forwards component open and close requests to connected
 * IMissionControlAmbassadorComponentObserver instances and returns tasks that complete when all
 * observers' tasks do. Calls made before Connect wait for it.
 */
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.AmbassadorIntegration;

namespace GarlaTro.Magneto.MissionControl
{
    internal sealed class MissionControlAmbassadorComponentSubject:
        BaseConnectableObservableSubject<IMissionControlAmbassadorComponentObserver>,
        IMissionControlAmbassadorComponentObserver
    {
        public MissionControlAmbassadorComponentSubject(TaskFactory taskFactory): base(taskFactory)
        {
            Guard.ArgumentIsNotNull(taskFactory, nameof(taskFactory));
        }

        public Task OnOpenComponentAsync(string applicationInstanceId, IAmbassadorComponentDescriptor descriptor)
        {
            return ExecuteAsync(observer => observer.OnOpenComponentAsync(applicationInstanceId, descriptor));
        }

        public Task<bool> OnOpenWindowComponentAsync(string applicationInstanceId, IAmbassadorWindowComponentDescriptor descriptor)
        {
            // The window-open result is true only if every observer returns true, so [true, false]
            // gives false. A single observer's value passes through unchanged, and with no
            // observers the result is false.
            return ExecuteAsync(
                observer => observer.OnOpenWindowComponentAsync(applicationInstanceId, descriptor),
                false,
                values => values.All(x => x));
        }

        public Task OnCloseComponentAsync(string applicationInstanceId, UiKey componentKey)
        {
            return ExecuteAsync(observer => observer.OnCloseComponentAsync(applicationInstanceId, componentKey));
        }
    }
}
