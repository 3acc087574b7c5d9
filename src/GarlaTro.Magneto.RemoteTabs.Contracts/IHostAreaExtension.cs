/*
 * Client extension contract with a single one-way operation that passes the host area key.
 */
using System.ServiceModel;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [ServiceContract]
    public interface IHostAreaExtension : IClientServiceExtension
    {
        [OperationContract(IsOneWay = true)]
        void SetHostAreaId(UiKey hostAreaId);
    }
}
