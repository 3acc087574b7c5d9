/*
 * Holds the window handle, flash flags, count and timeout for a window flash request.
 */
namespace GarlaTro.UI.WinAPI
{
    using System;

    internal struct FlashWindowInfo
    {
        public uint Size;
        public IntPtr Hwnd;
        public FlashWindowOptions Flags;
        public uint FlashCount;
        public uint Timeout;
    }
}
