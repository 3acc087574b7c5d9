/*
 * Client extension contract: one request-reply call returns a before-close warning DTO, and
 * another performs the closing action.
 */
using System.ServiceModel;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [ServiceContract]
    public interface IClosingProtocolExtension : IClientServiceExtension
    {
        [OperationContract]
        OnBeforeCloseWarningDto RaiseOnBeforeClose();

        [OperationContract]
        void RaisePerformClosingAction();
    }
}
