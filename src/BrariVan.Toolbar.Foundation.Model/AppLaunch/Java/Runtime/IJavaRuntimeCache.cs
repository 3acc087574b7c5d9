/*
 * Contract for getting a Java runtime by its version string asynchronously, reporting progress and
 * honouring cancellation; a runtime path can optionally be passed along with the version.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Runtime
{
    public interface IJavaRuntimeCache
    {
        /// <summary>
        /// Gets a <see cref="IJavaRuntime"/> of given version
        /// </summary>
        Task<IJavaRuntime> GetOrCreateAsync(
                    string runtimeVersion,
                    IProgress<IProgressStatus> progressStatus,
                    CancellationToken cancellationToken,
                    string runtimePath = null);
    }
}
