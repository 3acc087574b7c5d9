/*
 * Contract behavior that installs a given instance provider on the dispatch runtime, so service
 * objects come from that provider instead of WCF constructing the service type itself. Its client,
 * validation and binding hooks are empty.
 */
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using BrariVan.Common;

namespace GarlaTro.Core.Wcf
{
    internal sealed class ReactiveContractBehavior : IContractBehavior
    {
        private readonly IInstanceProvider _instanceProvider;

        public ReactiveContractBehavior(IInstanceProvider instanceProvider)
        {
            Guard.ArgumentIsNotNull(instanceProvider, "instanceProvider");

            _instanceProvider = instanceProvider;
        }

        public void ApplyDispatchBehavior(ContractDescription contractDescription, ServiceEndpoint endpoint, DispatchRuntime dispatchRuntime)
        {
            // Every instance context of this contract on this endpoint asks the provider for its
            // service object and hands the object back on release.
            dispatchRuntime.InstanceProvider = _instanceProvider;
        }

        public void Validate(ContractDescription contractDescription, ServiceEndpoint endpoint)
        {
        }

        public void ApplyClientBehavior(ContractDescription contractDescription, ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void AddBindingParameters(ContractDescription contractDescription, ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }
    }
}
