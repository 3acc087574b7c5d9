using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.IpcChecker.IpcChecks
{
    /// <summary>
    /// Internal factory adding a path that builds host checkers from parameters already filled in.
    /// </summary>
    internal interface IIpcCheckersFactory : IHostIpcCheckersFactory, IClientIpcCheckerFactory
    {
        /// <summary>
        /// The parameters already hold values from an earlier initialization; no new endpoints are
        /// created.
        /// </summary>
        Task<IComponentsHostIpcChecker> CreateHostIpcCheckerForExistingParams(CheckIpcParams checkIpcParams);
    }
    internal interface IClientIpcCheckerFactory
    {
        /// <summary>
        /// The returned checker runs only components whose values exist in the parameters.
        /// </summary>
        IClientIpcChecker CreateClientIpcChecker(CheckIpcParams checkIpcParams);
    }
    
    public interface IHostIpcCheckersFactory
    {
        /// <summary>
        /// Creates multiple <see cref="IHostIpcChecker"/> using different IPC communication techniques
        /// </summary>
        /// <param name="checkIpcParams"><see cref="CheckIpcParams"/> to be initialized by host checkers</param>
        /// <param name="componentsCheckFilter">Defines whether particular component should be checked or not</param>
        Task<IComponentsHostIpcChecker> CreateHostIpcChecker(CheckIpcParams checkIpcParams, Func<string, Task<bool>> componentsCheckFilter);
    }
}
