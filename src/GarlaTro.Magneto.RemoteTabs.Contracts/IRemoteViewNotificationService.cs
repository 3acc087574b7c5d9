/*
 * Service contract through which a remote native window message about a client click is delivered.
 */
using System.ServiceModel;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [ServiceContract]
    public interface IRemoteViewNotificationService
    {
        [OperationContract]
        void OnClientClicked(RemoteNativeWindowsMessage eventData);
    }
}
