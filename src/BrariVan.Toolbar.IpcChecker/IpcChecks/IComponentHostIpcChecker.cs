using System.Threading.Tasks;

namespace BrariVan.Toolbar.IpcChecker.IpcChecks
{
    /// <summary>
    /// Represents <see cref="IHostIpcChecker"/> for <see cref="CheckIpcParams.IpcComponent"/> type of IPC communication
    /// </summary>
    internal interface IComponentHostIpcChecker : IHostIpcChecker
    {
        /// <summary>
        /// Initializes <see cref="CheckIpcParams"/> and prepares to respond to <see cref="IClientIpcChecker"/>
        /// </summary>
        /// <param name="checkIpcParams">IPC check parameters</param>
        Task Initialize(CheckIpcParams checkIpcParams);
    }
}
