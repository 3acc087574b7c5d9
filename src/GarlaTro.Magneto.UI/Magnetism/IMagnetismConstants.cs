using GarlaTro.UI.WinAPI;

namespace GarlaTro.Magneto.UI.Magnetism
{
    /// <summary>
    /// The window flags and the window messages that grouped windows exchange.
    /// </summary>
    internal interface IMagnetismConstants
    {
        SizingPositioningFlags CommitWindowFlags { get; }

        SizingPositioningFlags BringToFrontWindowFlags { get; }

        WindowsMessage EnableResizeWindowsMessage { get; }

        WindowsMessage DisableResizeWindowsMessage { get; }

        WindowsMessage GroupWindowsMessage { get; }

        WindowsMessage UngroupWindowsMessage { get; }
    }
}
