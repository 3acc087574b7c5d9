/*
 * Operation behavior that, on the service side, replaces the dispatch invoker with a
 * PropagateCorrelationIdInvoker. Its other hooks do nothing.
 */
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

using GarlaTro.Contracts.Logging;

namespace GarlaTro.Core.Wcf.Infrastructure
{
    public class PropagateCorrelationIdOperationBehavior : IOperationBehavior
    {
        private ILogContextProvider _logContextProvider;

        public PropagateCorrelationIdOperationBehavior(ILogContextProvider logContextProvider)
        {
           _logContextProvider = logContextProvider;
        }

        public void Validate(OperationDescription operationDescription)
        {
        }

        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            // The previous invoker is kept inside the wrapper, so the call still reaches it after
            // the log context opens. Applying this behavior twice to one operation would nest two
            // wrappers.
            dispatchOperation.Invoker = new PropagateCorrelationIdInvoker(_logContextProvider, dispatchOperation.Invoker, operationDescription);
        }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
        }

        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }
    }
}
