using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.IpcChecker.IpcChecks
{
    /// <summary>
    /// Performs multiple IPC checks in parallel
    /// </summary>
    public interface IComponentsHostIpcChecker : IDisposable
    {
        /// <summary>
        /// Performs IPC checks on host side
        /// </summary>
        /// <param name="cancellationToken">Provides cancellation of check operation</param>
        /// <returns>Collection of component name -> error message</returns>
        Task<Tuple<string, string>[]> PerformCheck(CancellationToken cancellationToken);
    }
}
