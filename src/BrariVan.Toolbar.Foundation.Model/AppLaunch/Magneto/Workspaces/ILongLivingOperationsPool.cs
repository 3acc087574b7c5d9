using System;
using System.Threading;
using System.Threading.Tasks;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    /// <summary>
    /// Runs operations that Magneto can cancel, each tracked by an operation id.
    /// </summary>
    public interface ILongLivingOperationsPool
    {
        /// <summary>
        /// Stars an operation that can be cancelled by Magneto
        /// </summary>
        /// <typeparam name="T">Operation result type</typeparam>
        /// <param name="operationLaunch">Creates operation id and starts the operation</param>
        /// <param name="operationFinish">Collects and returns operation result</param>
        /// <param name="cancellationToken">Cancellation token that initiates operation cancellation</param>
        /// <param name="cancelOperation">Should cancel operations in underlying classes</param>
        Task<T> ExecuteAsync<T>(
            Func<OperationId> operationLaunch,
            Func<OperationId, T> operationFinish,
            CancellationToken cancellationToken = default,
            Action<OperationId> cancelOperation = null);

        /// <summary>
        /// Marks operation as finished
        /// </summary>
        void MarkOperationAsFinished(OperationId operationId);
    }
}
