/*
 * WCF extension that sets a window's WPF size; the caller waits for the reply.
 */
using System.ServiceModel;
using System.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [ServiceContract]
    public interface IWindowSizeExtension : IClientServiceExtension
    {
        [OperationContract]
        void SetWindowSize(Size size);
    }
}
