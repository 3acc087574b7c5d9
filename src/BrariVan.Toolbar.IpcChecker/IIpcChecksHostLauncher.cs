using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.IpcChecker.IpcChecks;

namespace BrariVan.Toolbar.IpcChecker
{
    /// <summary>
    /// Performs IPC checks including launching the client process
    /// </summary>
    public interface IIpcChecksHostLauncher
    {
        /// <summary>
        /// Runs IPC check process including launching the client process
        /// </summary>
        /// <returns>Collection of component name -> error message</returns>
        Task<Tuple<string, string>[]> Launch(string executableCheckerPath, CheckIpcParams communicationParams, Func<Task<IComponentsHostIpcChecker>> hostIpcCheckerFactory);
    }
}
