/*
 * Contract for closing every window, given the shared workspace manager state.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface ICloseAllWindowsCommand
    {
        void Execute(IWorkspaceManagerState state);
    }
}
