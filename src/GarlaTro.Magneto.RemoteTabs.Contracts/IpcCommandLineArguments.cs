/*
 * Names of the command-line parameters for the IPC setup. Const strings are copied into each
 * calling assembly at compile time, so changing a value means rebuilding those callers.
 */
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    public static class IpcCommandLineArguments
    {
        public const string MagnetoHostIdParameterName = "magneto.hostId";
        public const string MagnetoDafaultWorkspaceIdParameterName = "magneto.defaultWorkspaceId";
        public const string MagnetoRemoteDockManagerMode = "magneto.remoteDockManagerMode";
        public const string MagnetoIPCSendTimeout = "magneto.sendTimeout";
        public const string MagnetoEnableWorkspaces = "magneto.enableWorkspaces";
    }
}
