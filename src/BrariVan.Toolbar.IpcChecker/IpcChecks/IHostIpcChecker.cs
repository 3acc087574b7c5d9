using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.IpcChecker.IpcChecks
{
    /// <summary>
    /// Performs IPC check on host process side
    /// </summary>
    public interface IHostIpcChecker : IDisposable
    {
        /// <summary>
        /// A friendly name used to display into log about the checker
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Performs IPC check on host process side
        /// </summary>
        /// <param name="cancellationToken">Provides cancellation of check operation</param>
        Task PerformCheck(CancellationToken cancellationToken);
    }
}
