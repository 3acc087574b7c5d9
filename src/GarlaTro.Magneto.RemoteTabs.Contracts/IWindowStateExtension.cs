/*
 * WCF extension that sets a window's WPF state; the caller waits for the service's reply.
 */
using System.ServiceModel;
using System.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [ServiceContract]
    public interface IWindowStateExtension : IClientServiceExtension
    {
        [OperationContract]
        void SetWindowState(WindowState windowState);
    }
}
