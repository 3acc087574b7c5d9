using System;
using GarlaTro.UI.WinAPI;

namespace BrariVan.Toolbar.Foundation.Native
{
    /// <summary>
    /// A window message seen on a native window: which message, the window it went to and when.
    /// </summary>
    public class NativeWindowsMessage
    {
        public WindowsMessage WindowsMessage { get; set; }

        public IntPtr Target { get; set; }

        public long Timestamp { get; set; }
    }
}
