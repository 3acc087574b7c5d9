/*
 * Supplies two fixed window-positioning flag sets and four custom window messages used for
 * magnetism. The messages are registered by string once, in the constructor, and are afterwards
 * only read through the properties.
 */
using BrariVan.Common;
using GarlaTro.UI.WinAPI;

namespace GarlaTro.Magneto.UI.Magnetism
{
    internal sealed class MagnetismConstants : IMagnetismConstants
    {
        private readonly WindowsMessage _enableResizeWindowsMessage;
        private readonly WindowsMessage _disableResizeWindowsMessage;
        private readonly WindowsMessage _groupWindowsMessage;
        private readonly WindowsMessage _ungroupWindowsMessage;


        public MagnetismConstants(IWindowsApi api)
        {
            Guard.ArgumentIsNotNull(api, "api");

            // Each of the four messages is registered under its own string, so the four resulting
            // values are kept apart.
            _enableResizeWindowsMessage = api.RegisterWindowMessage("1e6b4f44-12d1-497b-b228-0909c7dd88df");
            _disableResizeWindowsMessage = api.RegisterWindowMessage("2e6b4f44-12d1-497b-b228-0909c7dd88df");
            _groupWindowsMessage = api.RegisterWindowMessage("3e6b4f44-12d1-497b-b228-0909c7dd88df");
            _ungroupWindowsMessage = api.RegisterWindowMessage("4e6b4f44-12d1-497b-b228-0909c7dd88df");
        }


        public SizingPositioningFlags CommitWindowFlags
        {
            // Allows only a move: size, z-order, the owner's z-order and activation are all left
            // unchanged.
            get { return SizingPositioningFlags.NoSize | SizingPositioningFlags.NoZorder | SizingPositioningFlags.NoActivate | SizingPositioningFlags.NoOwnerZorder; }
        }


        public SizingPositioningFlags BringToFrontWindowFlags
        {
            // Leaves size, position and activation unchanged. Because NoZorder is absent, the
            // window's place in the z-order is the only thing that can change.
            get { return SizingPositioningFlags.NoSize | SizingPositioningFlags.NoMove | SizingPositioningFlags.NoActivate; }
        }


        public WindowsMessage EnableResizeWindowsMessage
        {
            get { return _enableResizeWindowsMessage; }
        }


        public WindowsMessage DisableResizeWindowsMessage
        {
            get { return _disableResizeWindowsMessage; }
        }


        public WindowsMessage GroupWindowsMessage
        {
            get { return _groupWindowsMessage; }
        }


        public WindowsMessage UngroupWindowsMessage
        {
            get { return _ungroupWindowsMessage; }
        }
    }
}
