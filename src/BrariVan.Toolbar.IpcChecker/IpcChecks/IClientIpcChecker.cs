using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.IpcChecker.IpcChecks
{
    /// <summary>
    /// Performs client part of IPC check operation
    /// </summary>
    public interface IClientIpcChecker : IDisposable
    {
        /// <summary>
        /// Runs client side of IPC check operation
        /// </summary>
        /// <param name="cancellationToken">Provides cancellation of check operation</param>
        Task Launch(CancellationToken cancellationToken);
    }
}
