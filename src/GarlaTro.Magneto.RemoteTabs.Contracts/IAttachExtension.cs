/*
 * Client extension contract with one request-reply attach operation, which returns no data.
 */
using System.ServiceModel;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [ServiceContract]
    public interface IAttachExtension : IClientServiceExtension
    {
        [OperationContract]
        void AttachRequest();
    }
}
