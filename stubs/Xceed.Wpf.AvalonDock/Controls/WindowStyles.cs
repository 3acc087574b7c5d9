// Stand-in for the docking library's window style bits (used by
// src/Xceed.Wpf.AvalonDock's OverlayWindowHostAdapter, which reads a window's extended style).
using System;

namespace Xceed.Wpf.AvalonDock.Controls
{
    [Flags]
    internal enum WindowStyles : uint
    {
        /// <summary>
        /// WS_EX_TOPMOST: the window stays above all non-topmost windows.
        /// </summary>
        WS_TOPMOST = 0x00000008,
    }
}
