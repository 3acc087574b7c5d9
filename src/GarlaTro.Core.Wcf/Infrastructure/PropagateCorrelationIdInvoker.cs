/*
 * Wraps a dispatcher's operation invoker so each incoming call runs inside a log context built
 * from the CorrelationId and Initiator message headers. When the CorrelationId header is missing
 * or empty, the call goes straight to the inner invoker. Otherwise the context opens before the
 * inner invoker runs and is disposed when the work ends. On the async path, the work ends when the
 * returned IAsyncResult completes.
 */
using System;
using System.Linq;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using GarlaTro.Contracts.Logging;

namespace GarlaTro.Core.Wcf.Infrastructure
{
    public class PropagateCorrelationIdInvoker : IOperationInvoker
    {
        private readonly IOperationInvoker _invoker;
        private readonly OperationDescription _operationDescription;
        private readonly ILogContextProvider _logContextProvider;
        private readonly ILog _log;

        public PropagateCorrelationIdInvoker(ILogContextProvider logContextProvider, IOperationInvoker invoker, OperationDescription operationDescription)
        {
            _invoker = invoker;
            _logContextProvider = logContextProvider;
            _operationDescription = operationDescription;
            _log = LogManager.GetLogger(_operationDescription.DeclaringContract.ContractType);
        }

        public object[] AllocateInputs()
        {
            return _invoker.AllocateInputs();
        }

        public object Invoke(object instance, object[] inputs, out object[] outputs)
        {
            var correlationId = WcfCorrelationIdExtensions.ExtractCorrelationId();
            if (correlationId == null || !correlationId.Any()) return _invoker.Invoke(instance, inputs, out outputs);
            var initiator = WcfCorrelationIdExtensions.ExtractInitiator();
            using (_logContextProvider.PropagateCorrelationIdContext(initiator, correlationId))
            {
                // Both arrays are joined for the log line: initiator ["svc","web"] becomes
                // "svc/web", and correlation id ["a1","b2"] becomes "a1 b2".
                _log.DebugFormat("{0}: Receive the correlation id: {1}  [{2}]", _operationDescription.Name, string.Join("/", initiator), string.Join(" ", correlationId));
                return _invoker.Invoke(instance, inputs, out outputs);
            }
        }

        public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
        {
            var correlationId = WcfCorrelationIdExtensions.ExtractCorrelationId();
            if (correlationId == null || !correlationId.Any()) return _invoker.InvokeBegin(instance, inputs, callback, state);
            var initiator = WcfCorrelationIdExtensions.ExtractInitiator();
            // No using block here, because the context must outlive this method and stay open
            // until the async operation finishes.
            var logContext = _logContextProvider.PropagateCorrelationIdContext(initiator, correlationId);
            try
            {
                _log.DebugFormat("{0}: Receive the correlation id: {1}  [{2}]", _operationDescription.Name, string.Join("/", initiator), string.Join(" ", correlationId));
                var result = _invoker.InvokeBegin(instance, inputs, callback, state);
                // A result that is not a Task has its wait handle turned into one, so a
                // continuation can dispose the context once the handle is signaled.
                var task = result as Task ?? ToTask(result.AsyncWaitHandle);
                task.ContinueWith(_ => logContext.Dispose());
                return result;
            }
            catch
            {
                // If InvokeBegin throws, no continuation was registered, so the context is
                // disposed here before rethrowing.
                logContext.Dispose();
                throw;
            }
        }

        public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
        {
            return _invoker.InvokeEnd(instance, out outputs, result);
        }

        public bool IsSynchronous => _invoker.IsSynchronous;

        private static Task ToTask(WaitHandle waitHandle)
        {
            var tcs = new TaskCompletionSource<object>();
            // The wait is registered once with no timeout. The callback runs when the handle is
            // signaled and completes the task with null.
            ThreadPool.RegisterWaitForSingleObject(waitHandle, (o, timeout) => tcs.SetResult(null), null, Timeout.Infinite, true);
            return tcs.Task;
        }
    }
}
