/*
 * One-way WCF extension call that tells a client whether it is selected.
 */
using System.ServiceModel;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [ServiceContract]
    public interface ISelectionExtension : IClientServiceExtension
    {
        [OperationContract(IsOneWay = true)]
        void SetIsSelected(bool isSelected);
    }
}
