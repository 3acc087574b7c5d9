/*
 * Offers the layout two ways: a Begin/End async pair, whose End method carries no
 * OperationContract as that pattern requires, and a synchronous GetLayout.
 */
using System;
using System.ServiceModel;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [ServiceContract]
    public interface ILayoutExtension : IClientServiceExtension
    {
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetLayoutAsync(AsyncCallback callback, object asyncState);

        SerializedRemoteAreaLayout EndGetLayoutAsync(IAsyncResult result);

        [OperationContract]
        SerializedRemoteAreaLayout GetLayout();
    }
}
