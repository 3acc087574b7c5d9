/*
 * Wraps the Begin/End pairs of WCF Open and Close as tasks, so hosts and channels can be opened
 * and closed with await. FromAsync passes a null state object, and an error thrown by the End call
 * surfaces as a faulted task.
 */
using System.ServiceModel;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.IpcChecker
{
    internal static class WcfTaskExtensions
    {
        internal static Task OpenAsync(this ICommunicationObject communicationObject)
        {
            return Task.Factory.FromAsync(communicationObject.BeginOpen, communicationObject.EndOpen, null);
        }

        internal static Task CloseAsync(this ICommunicationObject communicationObject)
        {
            return Task.Factory.FromAsync(communicationObject.BeginClose, communicationObject.EndClose, null);
        }
    }
}
