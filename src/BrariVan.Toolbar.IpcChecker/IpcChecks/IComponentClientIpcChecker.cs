namespace BrariVan.Toolbar.IpcChecker.IpcChecks
{
    /// <summary>
    /// Performs client part of IPC communication check for particular type of <see cref="CheckIpcParams.IpcComponent"/>
    /// </summary>
    public interface IComponentClientIpcChecker : IClientIpcChecker
    {
        /// <summary>
        /// Defines whether IPC check should be run depending on <see cref="CheckIpcParams.IpcComponent"/> value
        /// </summary>
        /// <param name="checkIpcParams">Current IPC check parameters</param>
        bool IsCheckRequired(CheckIpcParams checkIpcParams);
    }
}
