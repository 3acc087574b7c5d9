namespace BrariVan.Toolbar.IpcChecker.IpcChecks
{
    /// <summary>
    /// One IPC channel check: its host side and its client side.
    /// </summary>
    internal interface IComponentIpcChecker : IComponentHostIpcChecker, IComponentClientIpcChecker
    {
    }
}
