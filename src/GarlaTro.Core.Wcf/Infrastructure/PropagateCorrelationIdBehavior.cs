/*
 * Endpoint behavior that, on the service side, adds a correlation id operation behavior to each
 * operation of the endpoint's contract. Its client, validation and binding hooks do nothing.
 */
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

using GarlaTro.Contracts.Logging;

namespace GarlaTro.Core.Wcf.Infrastructure
{
    public class PropagateCorrelationIdBehavior : IEndpointBehavior
    {
        private readonly ILogContextProvider _logContextProvider;

        public PropagateCorrelationIdBehavior(ILogContextProvider logContextProvider)
        {
            _logContextProvider = logContextProvider;
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            foreach (var operation in endpoint.Contract.Operations)
            {
                // The type check keeps one such behavior per operation, so a contract shared by
                // several endpoints is not wrapped twice.
                if (operation.Behaviors.Contains(typeof(PropagateCorrelationIdOperationBehavior)))
                    continue;
                operation.Behaviors.Add(new PropagateCorrelationIdOperationBehavior(_logContextProvider));
            }
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }
    }
}
