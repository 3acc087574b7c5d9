/*
 * Client extension contract with two one-way operations, so callers do not wait for the client to
 * apply either flag.
 */
using System.ServiceModel;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [ServiceContract]
    public interface IClientStateExtension : IClientServiceExtension
    {
        [OperationContract(IsOneWay = true)]
        void SetIsSingleComponent(bool alone);

        [OperationContract(IsOneWay = true)]
        void SetIsTitleOverriden(bool overriden);
    }
}
