/*
 * Returns a runtime for an alias, taking progress and cancellation for a possibly long install.
 * Background preloading is started through a separate synchronous call.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Electron
{
    public interface IElectronRuntimeCache
    {
        Task<IElectronRuntime> GetOrInstallRuntime(
            string alias,
            System.IProgress<IProgressStatus> progress,
            System.Threading.CancellationToken cancellationToken);
        void InitializeBackgroundPreload();
    }
}
