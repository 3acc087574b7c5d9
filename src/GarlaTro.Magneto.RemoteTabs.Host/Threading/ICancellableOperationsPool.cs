/*
 * Pool of cancellable asynchronous operations addressed by OperationId. A caller registers a
 * delegate that receives its own id and a CancellationToken, and gets the id back to use later. It
 * can then cancel the operation or read its result. An optional callback receives the id when an
 * operation finishes. Void and value-returning operations have separate creation overloads and
 * separate result getters.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Threading
{
    internal interface ICancellableOperationsPool
    {
        /// <summary>
        /// The delegate receives the id assigned to it, so the running operation can refer to
        /// itself. The name labels the operation.
        /// </summary>
        OperationId CreateCancellableOperation(
            Func<OperationId, CancellationToken, Task> operation,
            string operationName,
            Action<OperationId> operationFinishedHandle = null);
        OperationId CreateCancellableOperation<T>(
            Func<OperationId, CancellationToken, Task<T>> operation,
            string operationName,
            Action<OperationId> operationFinishedHandle = null);
        /// <summary>
        /// Returns the typed result of an operation. The onError text is supplied by the caller for
        /// the error case.
        /// </summary>
        T GetResultOfOperation<T>(OperationId operationId, string onError);
        void GetResultOfVoidOperation(OperationId operationId, string onError);
        void CancelOperation(OperationId operationId);
    }
}
