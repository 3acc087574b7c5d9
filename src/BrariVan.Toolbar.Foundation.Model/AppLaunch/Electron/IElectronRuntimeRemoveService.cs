/*
 * Attempts to remove a runtime by alias; the void return reports no outcome to the caller.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Electron
{
    public interface IElectronRuntimeRemoveService
    {
        void TryToRemoveRuntime(string alias);
    }
}
