/*
 * WCF contract with one call, Finish, which the client makes to the host.
 */
using System.ServiceModel;

namespace BrariVan.Toolbar.IpcChecker.WcfContract
{
    [ServiceContract]
    public interface IIpcCheckerWcfContractHost
    {
        [OperationContract]
        void Finish();
    }
}
